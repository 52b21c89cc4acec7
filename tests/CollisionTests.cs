/*
 * Tests the collision system by adding boxes, characters with a fixed velocity, and jelly written
 * straight into the section's matrix. The tests then step frames and check where characters end up
 * and what they report as their last collision. Realm is read afresh on each use, so after
 * GameFixture.StartGame it is the new game's realm. Furthest keeps the largest value seen over all
 * frames, so a character that passes a wall and is then pushed back still fails its test. The
 * compound and inverted collider tests need no running game.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CollisionTests
{
	/// <summary>A plain object: a box on one layer.</summary>
	class Box : IColliderOwner
	{
		public Box(Rect rect, CollisionLayer layer, CollisionDirection direction)
		{
			// The collider sits at the rect's corner with local bounds from zero to the rect's
			// size, so the box covers exactly the given rect.
			Collider = new PrimitiveCollider(this, rect.position, new Rect(Vector2.zero, rect.size), layer, (CollisionLayer)0, direction);
		}

		public ICollider Collider { get; }
		public void ColliderMovedToPosition(Vector2 newPosition) { }
		public void OnCollide(IColliderOwner owner, Vector2 direction) { }
	}

	static Realm Realm { get { return Jellies.CurrentWorld.CurrentRealm; } }

	static Box AddBox(Rect rect, CollisionLayer layer, CollisionDirection direction)
	{
		Box box = new Box(rect, layer, direction);
		Realm.CollisionSystem.AddObjectCollider(box.Collider);
		return box;
	}

	/// <summary>
	/// The cast assumes the character's collider is a PrimitiveCollider; the velocity is set once
	/// and not changed by the helper.
	/// </summary>
	static JCharacterController Walk(float x, float y, Vector2 velocity)
	{
		JCharacterController character = new JCharacterController(Realm, new Vector2(x, y));
		((PrimitiveCollider)character.Collider).Velocity = velocity;
		return character;
	}

	static void PutJelly(int x, int y)
	{
		// Packs connection 0 with a single red slot and writes it straight into cell (x, y).
		Realm.Section.Matrix[x, y] = Jelly.DataFromConnectionAndType(0, new CompoundType(JellyType.Red, JellyType.Empty, JellyType.Empty, JellyType.Empty));
	}

	/// <summary>The largest value over that many frames: a blocked character never gets in.</summary>
	static float Furthest(int frames, System.Func<float> value)
	{
		// MinValue is replaced by the first frame's value; with zero frames the result stays
		// float.MinValue.
		float furthest = float.MinValue;
		for (int i = 0; i < frames; i++)
		{
			PlayerLoop.RunFrame();
			furthest = Mathf.Max(furthest, value());
		}
		return furthest;
	}

	[Fact]
	public void BlockingObjectStopsCharacterAndIsReported()
	{
		GameFixture.StartGame();
		Box wall = AddBox(new Rect(10f, 40f, 1f, 2f), CollisionLayer.BlockingObjects, CollisionDirection.All);
		JCharacterController character = Walk(5f, 40f, new Vector2(5f, 0f));
		// The wall spans x 10 to 11, so the character's right edge may reach 10 but must never go
		// past it on any of the 120 frames.
		Assert.InRange(Furthest(120, () => character.Collider.Bounds.xMax), 9.99f, 10f);
		Assert.Same(wall, character.LastCollision);
	}

	[Fact]
	public void CharacterStartingInsideAnObjectWalksOut()
	{
		GameFixture.StartGame();
		AddBox(new Rect(10f, 40f, 2f, 2f), CollisionLayer.BlockingObjects, CollisionDirection.All);
		// The character starts overlapping the box that spans x 10 to 12, and must end past x 14,
		// beyond the box's far side, rather than stuck or pushed back.
		JCharacterController character = Walk(9.2f, 40f, new Vector2(5f, 0f));
		PlayerLoop.RunFrames(60);
		Assert.True(character.Collider.Position.x > 14f);
	}

	[Fact]
	public void JellyStopsFallingCharacterAndIsReported()
	{
		GameFixture.StartGame();
		PutJelly(12, 40);
		JCharacterController character = Walk(12f, 44f, new Vector2(0f, -5f));
		// Negating both the value and the result turns the running maximum into the lowest y;
		// jelly in cell (12, 40) fills y 40 to 41, so the character should rest at 41.
		Assert.InRange(-Furthest(120, () => -character.Collider.Position.y), 41f, 41.01f);
		Assert.IsType<JellyController>(character.LastCollision);
	}

	[Fact]
	public void WorldEdgeStopsCharacterAndReportsTheWorld()
	{
		GameFixture.StartGame();
		JCharacterController character = Walk(Jellies.CurrentWorld.Bounds.xMax - 4f, 40f, new Vector2(5f, 0f));
		PlayerLoop.RunFrames(120);
		// Compared to three decimal places: the character's right edge lies on the world's right
		// edge.
		Assert.Equal(Jellies.CurrentWorld.Bounds.xMax, character.Collider.Bounds.xMax, 3);
		Assert.Same(Jellies.CurrentWorld, character.LastCollision);
	}

	[Fact]
	public void JumpableTopStopsOnlyDownwardMotion()
	{
		GameFixture.StartGame();
		// Because the box blocks only downward motion, the passer walking right from x 17 must go
		// through and beyond x 21, while the lander falling at x 20 stops on the top at y 41.
		AddBox(new Rect(20f, 40f, 1f, 1f), CollisionLayer.JellyBehaviourObjects, CollisionDirection.Down);
		JCharacterController passer = Walk(17f, 40f, new Vector2(5f, 0f));
		JCharacterController lander = Walk(20f, 44f, new Vector2(0f, -5f));
		PlayerLoop.RunFrames(60);
		Assert.True(passer.Collider.Position.x > 21f);
		Assert.Equal(41f, lander.Collider.Position.y, 2);
	}

	[Fact]
	public void QueriesReleaseEveryJellyController()
	{
		GameFixture.StartGame();
		PutJelly(30, 40);
		ObjectPool pool = Jellies.ObjectPool;
		JellyController free = pool.AcquireJellyController(0, Vector2.zero);
		// Releasing the controller makes it the one the next acquire is expected to return, so
		// each query that leaves it in the pool can be detected.
		pool.ReleaseJellyController(free);
		List<System.Func<bool>> queries = new List<System.Func<bool>>
		{
			() => Realm.CollisionSystem.HitTest(new Vector2(30.5f, 40.5f), CollisionLayer.Jellies),
			() => Realm.CollisionSystem.HitTest(new Rect(29.5f, 39.5f, 1f, 1f), CollisionLayerMask.ObjectsAndJelliesMask),
			() => !Realm.CollisionSystem.HitTest(new Vector2(30.5f, 40.5f), CollisionLayer.BlockingObjects),
		};
		foreach (System.Func<bool> query in queries)
		{
			Assert.True(query());
			// Getting the same instance back shows the query returned the controller it used, and
			// releasing it restores the state for the next query.
			Assert.Same(free, pool.AcquireJellyController(0, Vector2.zero));
			pool.ReleaseJellyController(free);
		}
		// A character resting on the jelly probes it every frame.
		Walk(30f, 41f, new Vector2(0f, -5f));
		PlayerLoop.RunFrames(10);
		// The ten frames of probing by the resting character must also leave the controller free.
		Assert.Same(free, pool.AcquireJellyController(0, Vector2.zero));
	}

	[Fact]
	public void CompoundColliderSpansChildrenAndFindsThem()
	{
		Box a = new Box(new Rect(2f, 3f, 1f, 1f), CollisionLayer.Objects, CollisionDirection.All);
		Box b = new Box(new Rect(4f, 3f, 1f, 2f), CollisionLayer.Objects, CollisionDirection.All);
		Box owner = new Box(new Rect(0f, 0f, 0f, 0f), CollisionLayer.Objects, CollisionDirection.All);
		CompoundCollider compound = new CompoundCollider(owner, new List<IColliderOwner> { a, b });
		// a starts at (2, 3) and b at (4, 3) with height 2, so the compound's position is their
		// lowest corner and its local bounds run 3 wide (x 2 to 5) and 2 high (y 3 to 5).
		Assert.Equal(new Vector2(2f, 3f), compound.Position);
		Assert.Equal(new Rect(0f, 0f, 3f, 2f), compound.LocalBounds);
		// Local (2.5, 1.5) is world (4.5, 4.5), inside b; local (1.5, 0.5) is world (3.5, 3.5), in
		// the gap between a and b, so no owner is found.
		Assert.Same(b, compound.ColliderOwnerAtLocalPosition(new Vector2(2.5f, 1.5f)));
		Assert.Null(compound.ColliderOwnerAtLocalPosition(new Vector2(1.5f, 0.5f)));
		compound.Position = new Vector2(10f, 10f);
		// b sat at local offset (2, 0), so moving the compound to (10, 10) puts b at (12, 10).
		Assert.Equal(new Vector2(12f, 10f), b.Collider.Position);
	}

	[Fact]
	public void InvertedColliderDisplacementIsSquaredDistanceOutside()
	{
		Box owner = new Box(new Rect(0f, 0f, 0f, 0f), CollisionLayer.Objects, CollisionDirection.All);
		InvertedPrimitiveCollider edge = new InvertedPrimitiveCollider(owner, Vector2.zero, new Rect(0f, 0f, 10f, 10f), CollisionLayer.Objects);
		// The rect sticks out 0.3 past the left edge and 0.4 past the top (yMax 10.4), and 0.3² +
		// 0.4² = 0.09 + 0.16 = 0.25.
		Assert.Equal(0.25f, edge.CollisionDisplacement(new Rect(-0.3f, 9.4f, 1f, 1f), Vector2.left), 4);
		// A rect wholly inside the area needs no displacement.
		Assert.Equal(0f, edge.CollisionDisplacement(new Rect(2f, 2f, 1f, 1f), Vector2.left));
		Assert.True(edge.Collides(new Rect(9.5f, 2f, 1f, 1f)));
		// x 9 to 10 only touches the right edge, and touching does not count as a collision, while
		// x 9.5 to 10.5 crosses it.
		Assert.False(edge.Collides(new Rect(9f, 2f, 1f, 1f)));
	}
}
