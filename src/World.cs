using UnityEngine;

/// <summary>
/// The game world: one section in size, with an outdoor realm (Id 0, current at start) and an
/// indoor realm (Id 1). Its Collider is the world edge: it blocks everything outside Bounds, and
/// a character touching it is told of the World.
/// </summary>
public class World : IColliderOwner
{
	readonly Realm[] realms = { new Realm(0), new Realm(1) };

	public World()
	{
		CurrentRealm = OutdoorRealm;
		Bounds = OutdoorRealm.Section.Bounds;
		// On no layer: only its Collides is ever asked.
		Collider = new InvertedPrimitiveCollider(this, Vector2.zero, Bounds, (CollisionLayer)0);
	}

	public Realm OutdoorRealm
	{
		get { return realms[0]; }
	}

	public Realm IndoorRealm
	{
		get { return realms[1]; }
	}

	public Realm CurrentRealm { get; private set; }

	public ICollider Collider { get; }

	public Rect Bounds { get; }

	public Realm GetRealm(int id)
	{
		return realms[id];
	}

	public Realm GetNotCurrentRealm()
	{
		return realms[1 - CurrentRealm.Id];
	}

	/// <summary>
	/// Makes the other realm current: unloads the old one's views, loads the new one's.
	/// </summary>
	public void SwitchCurrentRealm()
	{
		CurrentRealm.UnloadViews();
		CurrentRealm = GetNotCurrentRealm();
		CurrentRealm.LoadViews();
	}

	/// <summary>
	/// The world edge never moves, so this is never called.
	/// </summary>
	public void ColliderMovedToPosition(Vector2 newPosition)
	{
	}

	/// <summary>
	/// The world is never the moving side of a collision, so this is never called.
	/// </summary>
	public void OnCollide(IColliderOwner owner, Vector2 direction)
	{
	}
}
