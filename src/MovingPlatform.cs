using UnityEngine;

/// <summary>
/// What characters stand on over a moving object: a collider over the object's bounds, on layer
/// MovingPlatforms that stops only downward motion. Parented to the object's collider, it follows
/// the object.
/// </summary>
public class MovingPlatform : IColliderOwner
{
	readonly PrimitiveCollider collider;

	public MovingPlatform(JObject owner)
	{
		ICollider objectCollider = owner.Collider;
		collider = new PrimitiveCollider(this, objectCollider.Position, objectCollider.LocalBounds, CollisionLayer.MovingPlatforms, (CollisionLayer)0, CollisionDirection.Down);
		collider.Parent = objectCollider;
	}

	public ICollider Collider
	{
		get { return collider; }
	}

	public void AddCollider(Realm realm)
	{
		realm.CollisionSystem.AddMovingPlatformCollider(collider);
	}

	public void RemoveCollider(Realm realm)
	{
		realm.CollisionSystem.RemoveMovingPlatformCollider(collider);
	}

	public void PrepareDestroy(Realm realm)
	{
		RemoveCollider(realm);
	}

	/// <summary>
	/// Only its parent moves it (through Parent), so this is never called.
	/// </summary>
	public void ColliderMovedToPosition(Vector2 newPosition)
	{
	}

	/// <summary>
	/// A platform is never the moving side of a collision, so this is never called.
	/// </summary>
	public void OnCollide(IColliderOwner owner, Vector2 direction)
	{
	}
}
