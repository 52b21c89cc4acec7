/*
 * Groups the colliders of several owners under one rectangle: the constructor takes the union of
 * their bounds, places itself at the union's min corner and becomes each child's Parent. Layer,
 * LayerMask and Position follow a parent once one is set. It demands no push-back and ignores no
 * collider, while ColliderOwnerAtLocalPosition maps a point in its local space back to the child
 * owner under it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompoundCollider : ICollider
{
    private List<ICollider> colliders;

    private Vector2 position;

    private ICollider parent;

    private CollisionLayer layer;

    private CollisionLayer layerMask;

    public CollisionDirection CollisionDirection
    {
        get;
        set;
    }

    public CollisionLayer Layer
    {
        get
        {
            if (Parent == null)
            {
                return layer;
            }
            return Parent.Layer;
        }
        set
        {
            layer = value;
        }
    }

    public CollisionLayer LayerMask
    {
        get
        {
            if (Parent == null)
            {
                return layerMask;
            }
            return Parent.LayerMask;
        }
        set
        {
            layerMask = value;
        }
    }

    public bool Active
    {
        get;
        set;
    }

    public IColliderOwner Owner
    {
        get;
        set;
    }

    public Rect LocalBounds
    {
        get;
        set;
    }

    public Rect Bounds
    {
        get
        {
            return LocalBounds.Translate(Position);
        }
    }

    public Vector2 Velocity
    {
        get;
        set;
    }

    public Vector2 ExternalVelocity
    {
        get;
        set;
    }

    public Vector2 TmpVelocity
    {
        get;
        set;
    }

    public Vector2 TmpPosition
    {
        get;
        set;
    }

    public Vector2 Position
    {
        // With a parent set, the getter ignores the stored position, but the setter still stores
        // the value and reports it to Owner, so Owner must be set before the first assignment.
        get
        {
            if (parent != null)
            {
                return parent.Position + LocalPosition;
            }
            return position;
        }
        set
        {
            position = value;
            Owner.ColliderMovedToPosition(position);
        }
    }

    public Vector2 LocalPosition
    {
        get;
        set;
    }

    public ICollider Parent
    {
        get
        {
            return parent;
        }
        // LocalPosition is measured from the stored position when parenting happens; a null value
        // throws on parent.Position.
        set
        {
            parent = value;
            LocalPosition = position - parent.Position;
        }
    }

    public CompoundCollider(IColliderOwner owner, List<IColliderOwner> colliderOwners)
    {
        Owner = owner;
        colliders = new List<ICollider>();
        foreach (IColliderOwner colliderOwner in colliderOwners)
        {
            ICollider collider = colliderOwner.Collider;
            colliders.Add(collider);
        }
        // Position is still zero here, so the union comes out in world coordinates; an empty list
        // yields a zero Rect.
        Rect boundsFromColliders = BoundsFromColliders(colliders);
        Position = boundsFromColliders.min;
        LocalBounds = boundsFromColliders.Translate(-Position);
        // Must follow the Position assignment so each child sees the compound's final min corner
        // when it is parented.
        ParentColliders(colliders);
        CollisionDirection = CollisionDirection.All;
    }

    public float CollisionDisplacement(Rect bounds, Vector2 direction)
    {
        return 0f;
    }

    public bool Collides(Rect bounds)
    {
        return Bounds.HitTest(bounds);
    }

    public bool Collides(Vector2 point)
    {
        return Bounds.HitTest(point);
    }

    /// <summary>
    /// localPosition is in this compound's space; each child's rect is its LocalBounds shifted by
    /// its LocalPosition, and the first child in list order containing the point wins.
    /// </summary>
    public IColliderOwner ColliderOwnerAtLocalPosition(Vector2 localPosition)
    {
        foreach (ICollider collider in colliders)
        {
            Rect rect = collider.LocalBounds.Translate(collider.LocalPosition);
            if (rect.Contains(localPosition))
            {
                return collider.Owner;
            }
        }
        return null;
    }

    private void ParentColliders(List<ICollider> colliders)
    {
        foreach (ICollider collider in colliders)
        {
            collider.Parent = this;
        }
    }

    private Rect BoundsFromColliders(List<ICollider> colliders)
    {
        Rect result = default(Rect);
        bool first = true;
        foreach (ICollider collider in colliders)
        {
            if (first)
            {
                result = collider.LocalBounds.Translate(collider.Position - Position);
                first = false;
            }
            else
            {
                result = result.Encapsulate(collider.LocalBounds.Translate(collider.Position - Position));
            }
        }
        return result;
    }

    public void IgnoreCollider(ICollider collider)
    {
    }

    public void StopIgnoreCollider(ICollider collider)
    {
    }

    public bool IsColliderIgnored(ICollider collider)
    {
        return false;
    }
}
