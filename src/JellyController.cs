using UnityEngine;

/// <summary>
/// One jelly cell seen by the collision system: a 1x1 collider on layer Jellies at the cell's
/// lower-left corner. Pooled: ObjectPool.AcquireJellyController calls Init, the user releases it.
/// </summary>
public class JellyController : IColliderOwner, IReusable
{
	long data;
	Vector2 position;
	readonly PrimitiveCollider collider;

	public JellyController()
	{
		collider = new PrimitiveCollider(this, Vector2.zero, new Rect(0f, 0f, 1f, 1f), CollisionLayer.Jellies, (CollisionLayer)0, CollisionDirection.All);
	}

	public void Init(long data, Vector2 position)
	{
		this.data = data;
		this.position = position;
		collider.Position = position;
	}

	public long Data { get { return data; } }

	public Vector2 Position { get { return position; } }

	public ICollider Collider { get { return collider; } }

	public void PrepareForReuse()
	{
		data = 0;
	}

	public void ColliderMovedToPosition(Vector2 newPosition)
	{
		position = newPosition;
	}

	/// <summary>
	/// Jellies never move, so they are never the moving side of a collision: nothing to do.
	/// </summary>
	public void OnCollide(IColliderOwner owner, Vector2 direction)
	{
	}
}
