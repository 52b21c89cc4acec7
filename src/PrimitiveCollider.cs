using UnityEngine;

/// <summary>
/// A box: LocalBounds placed at Position. With a Parent, Position follows the parent through
/// LocalPosition, as CompoundCollider's children do.
/// </summary>
public class PrimitiveCollider : ICollider
{
	Vector2 position;
	ICollider parent;

	public PrimitiveCollider(IColliderOwner owner, Vector2 position, Rect localBounds, CollisionLayer layer, CollisionLayer layerMask, CollisionDirection direction)
	{
		Owner = owner;
		this.position = position;
		LocalBounds = localBounds;
		Layer = layer;
		LayerMask = layerMask;
		CollisionDirection = direction;
	}

	public CollisionDirection CollisionDirection { get; }

	public CollisionLayer Layer { get; }

	/// <summary>
	/// The layers that stop this collider when it moves.
	/// </summary>
	public CollisionLayer LayerMask { get; }

	public bool Active { get; set; } = true;

	public IColliderOwner Owner { get; }

	public Rect LocalBounds { get; }

	public Rect Bounds
	{
		get { return LocalBounds.Translate(Position); }
	}

	/// <summary>
	/// The own motion (units per second) CollisionSystem applies each frame; set by the caller.
	/// </summary>
	public Vector2 Velocity { get; set; }

	/// <summary>
	/// Motion given from outside (e.g. something carrying it), applied in a pass of its own.
	/// </summary>
	public Vector2 ExternalVelocity { get; set; }

	public Vector2 TmpVelocity { get; set; }

	public Vector2 TmpPosition { get; set; }

	public Vector2 Position
	{
		get { return parent != null ? parent.Position + LocalPosition : position; }
		set
		{
			position = value;
			Owner.ColliderMovedToPosition(position);
		}
	}

	public Vector2 LocalPosition { get; private set; }

	/// <summary>
	/// Keeps the current offset to the parent as LocalPosition.
	/// </summary>
	public ICollider Parent
	{
		set
		{
			parent = value;
			LocalPosition = position - parent.Position;
		}
	}

	/// <summary>
	/// How far bounds, moved along direction (an axis vector), must go back to clear this box.
	/// </summary>
	public virtual float CollisionDisplacement(Rect bounds, Vector2 direction)
	{
		Rect box = Bounds;
		if (direction.x != 0f)
		{
			return direction.x > 0f ? bounds.xMax - box.xMin : box.xMax - bounds.xMin;
		}
		return direction.y > 0f ? bounds.yMax - box.yMin : box.yMax - bounds.yMin;
	}

	/// <summary>
	/// Strict overlap: touching edges do not collide.
	/// </summary>
	public virtual bool Collides(Rect bounds)
	{
		return Bounds.HitTest(bounds);
	}

	public virtual bool Collides(Vector2 point)
	{
		return Bounds.HitTest(point);
	}

	/// <summary>
	/// Nothing in the game asks to ignore a collider (as in CompoundCollider).
	/// </summary>
	public bool IsColliderIgnored(ICollider collider)
	{
		return false;
	}
}
