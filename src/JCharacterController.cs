using UnityEngine;

/// <summary>
/// A character: a 1x1 collider on layer Characters in a realm's CollisionSystem, stopped by
/// blocking objects, jelly-behaviour objects (by direction), moving platforms, jellies and the
/// world edge. It walks by its collider's Velocity, which a caller sets.
/// </summary>
public class JCharacterController : IColliderOwner
{
	const CollisionLayer Mask = CollisionLayer.BlockingObjects | CollisionLayer.JellyBehaviourObjects | CollisionLayer.MovingPlatforms | CollisionLayer.Jellies;

	readonly PrimitiveCollider collider;
	Realm realm;

	/// <summary>
	/// Optional view; it follows the collider.
	/// </summary>
	public Transform View;

	/// <summary>
	/// The owner of the last contact it was told of (the World at the world edge).
	/// </summary>
	public IColliderOwner LastCollision;

	JObject standingOn;
	int standingFrame;

	public JCharacterController(Realm realm, Vector2 position)
	{
		this.realm = realm;
		collider = new PrimitiveCollider(this, position, new Rect(0f, 0f, 1f, 1f), CollisionLayer.Characters, Mask, CollisionDirection.All);
		realm.CollisionSystem.AddCharacterCollider(collider);
	}

	public ICollider Collider
	{
		get { return collider; }
	}

	public void ColliderMovedToPosition(Vector2 newPosition)
	{
		if (View != null)
		{
			View.position = newPosition;
		}
	}

	/// <summary>
	/// Landing on an object (moving down onto it) bounces it, as a bed does: only the first
	/// downward contact with it after a frame without one, not each frame of resting on it.
	/// </summary>
	public void OnCollide(IColliderOwner owner, Vector2 direction)
	{
		LastCollision = owner;
		JObject jobject = owner as JObject;
		if (jobject != null && direction.y < 0f)
		{
			if (jobject != standingOn || Time.frameCount > standingFrame + 1)
			{
				jobject.BounceTrigger();
			}
			standingOn = jobject;
			standingFrame = Time.frameCount;
		}
	}

	/// <summary>
	/// Moves the collider to the CollisionSystem of the realm with that Id.
	/// </summary>
	public void MoveToRealm(int realmId)
	{
		realm.CollisionSystem.RemoveCharacterCollider(collider);
		realm = Jellies.CurrentWorld.GetRealm(realmId);
		realm.CollisionSystem.AddCharacterCollider(collider);
	}

	/// <summary>
	/// A moving platform holds the point under its feet (the middle of its bottom edge).
	/// </summary>
	public bool IsOnMovingPlatform()
	{
		Rect bounds = collider.Bounds;
		return realm.CollisionSystem.SphereMovingPlatformsAtPosition(new Vector2(bounds.center.x, bounds.yMin)) != null;
	}
}
