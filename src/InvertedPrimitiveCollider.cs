/*
 * Turns a primitive collider inside out, so the bounded area is free space: a rectangle collides
 * unless Bounds wholly contains it, and a point collides when Bounds.HitTest misses it.
 */
using UnityEngine;

public class InvertedPrimitiveCollider : PrimitiveCollider
{
    public InvertedPrimitiveCollider(IColliderOwner owner, Vector2 position, Rect localBounds, CollisionLayer layer, CollisionLayer layerMask = default(CollisionLayer))
        : base(owner, position, localBounds, layer, layerMask, CollisionDirection.All)
    {
    }

    /// <summary>
    /// Returns the squared length of the overshoot past Bounds and ignores direction; an overshoot
    /// of (0.3, 0) gives 0.09.
    /// </summary>
    public override float CollisionDisplacement(Rect bounds, Vector2 direction)
    {
        Vector3 outside = Vector3.zero;
        Vector2 pastMin = bounds.min - Bounds.min;
        Vector2 pastMax = bounds.max - Bounds.max;
        outside.x = Mathf.Min(pastMin.x, 0f) + Mathf.Max(pastMax.x, 0f);
        outside.y = Mathf.Min(pastMin.y, 0f) + Mathf.Max(pastMax.y, 0f);
        return Vector3.Dot(outside, outside);
    }

    public override bool Collides(Rect bounds)
    {
        return !Bounds.Contains(bounds);
    }

    public override bool Collides(Vector2 point)
    {
        return !Bounds.HitTest(point);
    }
}
