using UnityEngine;

/// <summary>
/// A box that CollisionSystem moves (characters) or tests against (objects, platforms, jellies).
/// Tmp* hold a character's move while a frame is being solved.
/// </summary>
public interface ICollider
{
	CollisionDirection CollisionDirection { get; }
	CollisionLayer Layer { get; }
	CollisionLayer LayerMask { get; }
	bool Active { get; }
	IColliderOwner Owner { get; }
	Rect LocalBounds { get; }
	Rect Bounds { get; }
	Vector2 Velocity { get; }
	Vector2 ExternalVelocity { get; }
	Vector2 TmpVelocity { get; set; }
	Vector2 TmpPosition { get; set; }
	Vector2 Position { get; set; }
	Vector2 LocalPosition { get; }
	ICollider Parent { set; }
	float CollisionDisplacement(Rect bounds, Vector2 direction);
	bool Collides(Rect bounds);
	bool IsColliderIgnored(ICollider collider);
}

public static class ColliderExtensions
{
	/// <summary>
	/// True when the collider stays clear of bounds grown by tolerance (-0.01 shrinks them).
	/// CollisionSystem passes a character's bounds before its move: what the character was
	/// already inside of (a one-way top it jumped through) neither stops nor reports it, while
	/// what it runs into does. (Read as "hits", nothing could stop a character before it entered.)
	/// </summary>
	public static bool IsValidBetweenBounds(this ICollider collider, Rect bounds, float tolerance)
	{
		return !collider.Bounds.HitTest(bounds.Expand(tolerance));
	}
}
