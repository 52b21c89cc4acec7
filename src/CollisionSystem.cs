/*
 * Moves character colliders through the level one frame at a time and answers hit and overlap
 * queries against registered colliders. Update runs two passes, the first with each character's
 * ExternalVelocity and the second with its own Velocity. Each pass predicts a displacement
 * (NaiveUpdate), resolves it in capped axis-aligned steps against blocking colliders (SolveUpdate
 * through CollideInDirection), then commits it (FinalUpdate); only the second commit sends
 * OnCollide messages. Characters, five per-layer object lists and moving platforms are stored
 * here, while jelly controllers come from realm.JellyManager, and many paths hand colliders owned
 * by a JellyController back to Jellies.ObjectPool. The visitor classes are single reused instances
 * whose per-query state is set by their Reset methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollisionSystem
{
    public const float VELOCITY_STEP_SIZE = 0.02f;
    public const float VELOCITY_MAX_ITERATIONS = 6f;
    /// <summary>
    /// Caps the frame time, in seconds, that NaiveUpdate multiplies velocities by; at velocity (5,
    /// 0) and a 0.2 s frame the predicted displacement is 0.6 rather than 1.0.
    /// </summary>
    private const float MAX_POSITION_UPDATE = 0.12f;

    /// <summary>
    /// Parallel to ObjectListsLayers: ObjectLists[j] holds the colliders of layer
    /// ObjectListsLayers[j], and every loop below tests the layer at the same index before walking
    /// that list.
    /// </summary>
    private List<ICollider>[] ObjectLists;
    private CollisionLayer[] ObjectListsLayers;
    private Realm realm;

    /// <summary>
    /// Longest distance SolveUpdate moves a character along one axis in a single CollideInDirection
    /// call; with at most 10 rounds a character covers at most 4 units per axis per pass.
    /// </summary>
    private const float stepSize = 0.4f;
    /// <summary>
    /// Moving colliders simulated by Update; the query methods also return them when the layer mask
    /// includes CollisionLayer.Characters.
    /// </summary>
    private List<ICollider> Characters = new List<ICollider>();

    public interface IColliderVisitor
    {
        void Visit(ICollider collider);
    }

    public interface IObjectVisitor
    {
        void Visit(JObject jobject);
    }

    /*
     * collision in a direction
     */
    private class CollisionInDirectionProcessor : IColliderVisitor
    {
        /// <summary>
        /// Gathers, for one axis-aligned probe move, the largest push-back any hit collider
        /// demands; Reset must run before each probe and ApplyDisplacement after the visits.
        /// </summary>
        private float probeLength;
        private Vector2 probePosition;
        private Vector2 probeDirection;
        private ICollider probeCollider;
        private bool probeHit;
        private float maxDisplacement;

        public CollisionInDirectionProcessor()
        {
        }

        /// <summary>
        /// probePosition is the proposed position; probeCollider.Position still holds the committed
        /// one, and Visit uses both.
        /// </summary>
        public void Reset(ICollider probeCollider, float probeLength, Vector2 probePosition, Vector2 probeDirection)
        {
            this.probeCollider = probeCollider;
            this.probeLength = probeLength;
            this.probePosition = probePosition;
            this.probeDirection = probeDirection;
            probeHit = false;
            maxDisplacement = 0f;
        }

        /// <summary>
        /// Shortens the step by the push-back, capped at the probe length, and moves the new
        /// position back by the full push-back. Example: a probe of 0.4 to the right and a
        /// push-back of 0.2501 leave a step of 0.1499 and pull newPos back 0.2501; a push-back of
        /// 0.5 zeroes the step but leaves newPos 0.1 behind where the probe started.
        /// </summary>
        public void ApplyDisplacement(ref Vector2 newPos, ref Vector2 change)
        {
            if (probeHit)
            {
                change = change - Mathf.Min(maxDisplacement, probeLength) * probeDirection;
                newPos = newPos - maxDisplacement * probeDirection;
            }
        }

        /// <summary>
        /// A collider counts as a hit when its layer is in the probe's mask, it blocks this
        /// direction, it overlaps the probe's bounds at the committed Position within a -0.01
        /// margin, and the probe does not ignore it.
        /// </summary>
        public void Visit(ICollider objectCollider)
        {
            if ((probeCollider.LayerMask & objectCollider.Layer) != 0 && objectCollider.CollisionDirection.IsValidForDirection(probeDirection) && objectCollider.IsValidBetweenBounds(probeCollider.LocalBounds.Translate(probeCollider.Position), -0.01f) && !probeCollider.IsColliderIgnored(objectCollider))
            {
                probeHit = true;
                // Measured at the proposed probePosition; a displacement over probeLength + 0.3
                // still marks a hit but adds no push-back, and accepted values are padded by
                // 0.0001.
                float displacement = objectCollider.CollisionDisplacement(probeCollider.LocalBounds.Translate(probePosition), probeDirection);
                if (displacement <= probeLength + 0.3f)
                {
                    maxDisplacement = Mathf.Max(maxDisplacement, displacement + 0.0001f);
                }
            }
            // Jelly-owned colliders go back to the pool after every visit, whether they hit or
            // not.
            if (objectCollider.Owner is JellyController)
            {
                Jellies.ObjectPool.ReleaseJellyController((JellyController)objectCollider.Owner);
            }
        }
    }

    /// <summary>
    /// Single reused instance; CollideInDirection resets it before each probe.
    /// </summary>
    private CollisionInDirectionProcessor collisionInDirectionProcessor = new CollisionInDirectionProcessor();

    /*
     * sending collision messages
     */
    private class CollisionMessenger : IColliderVisitor
    {
        /// <summary>
        /// Sends OnCollide from one character to each visited collider that blocks signedDirection
        /// and overlapped the character at oldPosition, its position before the latest commit.
        /// </summary>
        public ICollider collider;
        public Vector2 signedDirection;
        public Vector2 oldPosition;

        public CollisionMessenger()
        {
        }

        public void Reset(ICollider collider, Vector2 signedDirection, Vector2 oldPosition)
        {
            this.collider = collider;
            this.signedDirection = signedDirection;
            this.oldPosition = oldPosition;
        }

        public void Visit(ICollider objectCollider)
        {
            if (!objectCollider.CollisionDirection.IsValidForDirection(signedDirection) || !objectCollider.IsValidBetweenBounds(collider.LocalBounds.Translate(oldPosition), -0.01f) || collider.IsColliderIgnored(objectCollider))
            {
                return;
            }
            // A jelly-owned collider also needs its layer in the character's mask before a message
            // goes out and is released afterward; other colliders are messaged without a mask
            // check here, and colliders rejected above return before any release.
            JellyController jellyController = objectCollider.Owner as JellyController;
            if (jellyController != null)
            {
                if ((collider.LayerMask & objectCollider.Layer) != 0)
                {
                    collider.Owner.OnCollide(objectCollider.Owner, signedDirection);
                }
                Jellies.ObjectPool.ReleaseJellyController(jellyController);
            }
            else
            {
                collider.Owner.OnCollide(objectCollider.Owner, signedDirection);
            }
        }
    }

    /// <summary>
    /// Separate instances keep the jelly pass and the object pass from sharing state.
    /// </summary>
    private CollisionMessenger collisionWithJellyMessager = new CollisionMessenger();
    private CollisionMessenger collisionWithObjectMessager = new CollisionMessenger();

    /// <summary>
    /// Field initializers have already run, so the five lists exist when ObjectLists captures them;
    /// both arrays must keep the same order.
    /// </summary>
    public CollisionSystem(Realm realm)
    {
        this.realm = realm;
        ObjectLists = new List<ICollider>[5]
        {
            Objects,
            BlockingObjects,
            CollectibleObjects,
            JellyBehaviourObjects,
            ClimbableObjects
        };
        ObjectListsLayers = new CollisionLayer[5]
        {
            CollisionLayer.Objects,
            CollisionLayer.BlockingObjects,
            CollisionLayer.CollectibleObjects,
            CollisionLayer.JellyBehaviourObjects,
            CollisionLayer.ClimbableObjects
        };
    }

    /// <summary>
    /// Matches the collider's Layer by exact value; a combined flags value,
    /// CollisionLayer.MovingPlatforms or any other layer logs an error and returns null, on which
    /// the add, contains and remove methods below throw a NullReferenceException.
    /// </summary>
    private List<ICollider> GetObjectListFromCollider(ICollider collider)
    {
        List<ICollider> result = null;
        switch (collider.Layer)
        {
            case CollisionLayer.BlockingObjects:
                result = BlockingObjects;
                break;
            case CollisionLayer.JellyBehaviourObjects:
                result = JellyBehaviourObjects;
                break;
            case CollisionLayer.CollectibleObjects:
                result = CollectibleObjects;
                break;
            case CollisionLayer.Objects:
                result = Objects;
                break;
            case CollisionLayer.ClimbableObjects:
                result = ClimbableObjects;
                break;
            default:
                Debug.LogError("Unexpected CollisionLayer when calling GetObjectListFromCollider");
                break;
        }
        return result;
    }

    public void AddObjectCollider(ICollider collider)
    {
        // A collider already in its list is not added again, so each object list holds a collider
        // at most once.
        List<ICollider> objectListFromCollider = GetObjectListFromCollider(collider);
        if (!objectListFromCollider.Contains(collider))
        {
            objectListFromCollider.Add(collider);
        }
    }

    private List<ICollider> Objects = new List<ICollider>();
    private List<ICollider> ClimbableObjects = new List<ICollider>();
    private List<ICollider> BlockingObjects = new List<ICollider>();
    private List<ICollider> CollectibleObjects = new List<ICollider>();
    private List<ICollider> JellyBehaviourObjects = new List<ICollider>();
    private List<ICollider> MovingPlatforms = new List<ICollider>();

    /// <summary>
    /// Moving platforms are not deduplicated; a platform added twice stays once after a single
    /// Remove.
    /// </summary>
    public void AddMovingPlatformCollider(ICollider collider)
    {
        MovingPlatforms.Add(collider);
    }

    public void RemoveMovingPlatformCollider(ICollider collider)
    {
        MovingPlatforms.Remove(collider);
    }

    public bool ContainsObjectCollider(ICollider collider)
    {
        List<ICollider> objectListFromCollider = GetObjectListFromCollider(collider);
        return objectListFromCollider.Contains(collider);
    }

    public void RemoveObjectCollider(ICollider collider)
    {
        List<ICollider> objectListFromCollider = GetObjectListFromCollider(collider);
        objectListFromCollider.Remove(collider);
    }

    private void DebugDrawObjectCollider(ICollider collider)
    {
    }

    /// <summary>
    /// Outlines every blocking object, moving platform, character and jelly-behaviour collider in
    /// red; each blocking object also gets markers at its owner's Center (green), grid corner
    /// (blue) and view position (yellow), so its owner must be a JObject.
    /// </summary>
    public void DebugDrawObjects()
    {
        foreach (ICollider item in BlockingObjects)
        {
            DebugDraw.Rect(item.LocalBounds.Translate(item.Position), Color.red);
            Vector2 markerSize = new Vector2(0.1f, 0.1f);
            Vector2 halfMarker = markerSize / 2f;
            Vector2 center = ((JObject)item.Owner).Center;
            Vector2i gridPosition = ((JObject)item.Owner).GridPosition;
            Vector2 gridCorner = new Vector2(gridPosition.X, gridPosition.Y);
            DebugDraw.Rect(new Rect(center - halfMarker, markerSize), Color.green);
            DebugDraw.Rect(new Rect(gridCorner - halfMarker, markerSize), Color.blue);
            if (((JObject)item.Owner).CurrentView != null)
            {
                Vector2 viewPosition = ((JObject)item.Owner).CurrentView.transform.position;
                DebugDraw.Rect(new Rect(viewPosition - halfMarker, markerSize), Color.yellow);
            }
        }
        foreach (ICollider movingPlatform in MovingPlatforms)
        {
            DebugDraw.Rect(movingPlatform.LocalBounds.Translate(movingPlatform.Position), Color.red);
        }
        foreach (ICollider character in Characters)
        {
            DebugDraw.Rect(character.LocalBounds.Translate(character.Position), Color.red);
        }
        foreach (ICollider jellyBehaviourObject in JellyBehaviourObjects)
        {
            DebugDraw.Rect(jellyBehaviourObject.LocalBounds.Translate(jellyBehaviourObject.Position), Color.red);
        }
    }

    public void AddCharacterCollider(ICollider collider)
    {
        if (!Characters.Contains(collider))
        {
            Characters.Add(collider);
        }
    }

    public void RemoveCharacterCollider(ICollider collider)
    {
        if (Characters.Contains(collider))
        {
            Characters.Remove(collider);
        }
    }

    /// <summary>
    /// Moves TmpPosition up to length along direction, stopping short of blocking colliders, and
    /// subtracts the distance actually travelled from TmpVelocity so SolveUpdate's loop consumes
    /// it. Returns true when the travelled step is longer than 0.001; shorter lengths return false
    /// without probing.
    /// </summary>
    private bool CollideInDirection(ICollider collider, Vector2 direction, float length)
    {
        float minLength = 0.001f;
        if (length < minLength)
        {
            return false;
        }
        Vector2 step = direction * length;
        Vector2 newPosition = collider.TmpPosition + step;
        collisionInDirectionProcessor.Reset(collider, length, newPosition, direction);
        // Jelly controllers are probed directly here and again through the jelly step of
        // VisitCollidersWithinRect, which forwards only those passing its layer and world checks.
        realm.JellyManager.VisitJellyControllersWithinRect(collider.LocalBounds.Translate(newPosition), collisionInDirectionProcessor);
        // Passing direction lets VisitCollidersWithinRect keep only moving platforms that block
        // this direction.
        VisitCollidersWithinRect(collider.LocalBounds.Translate(newPosition), CollisionLayer.BlockingObjects | CollisionLayer.JellyBehaviourObjects | CollisionLayer.MovingPlatforms, collisionInDirectionProcessor, direction);
        collisionInDirectionProcessor.ApplyDisplacement(ref newPosition, ref step);
        bool moved = step.sqrMagnitude > minLength * minLength;
        collider.TmpVelocity -= step;
        collider.TmpPosition = newPosition;
        return moved;
    }

    /// <summary>
    /// Pulls TmpPosition back inside the world rectangle and re-derives TmpVelocity as the whole
    /// displacement from Position. Example: world x from 0 to 10 and bounds x from 9.5 to 10.3 give
    /// an overshoot of 0.3, so the collider moves 0.3 to the left.
    /// </summary>
    private void ConstrainToWorld(ICollider collider)
    {
        Vector3 outside = DistanceOutsideWorldBounds(collider.LocalBounds.Translate(collider.TmpPosition));
        if (outside.sqrMagnitude > 0f)
        {
            collider.TmpPosition -= Vec2.New(outside);
            collider.TmpVelocity = collider.TmpPosition - collider.Position;
        }
    }

    /// <summary>
    /// Turns each active character's ExternalVelocity (external true) or Velocity into this frame's
    /// displacement in TmpVelocity, clamped so the bounds stay inside the world; a zero velocity
    /// zeroes TmpVelocity, which makes SolveUpdate skip that character.
    /// </summary>
    private void NaiveUpdate(bool external)
    {
        for (int i = 0; i < Characters.Count; i++)
        {
            ICollider collider = Characters[i];
            if (!collider.Active)
            {
                continue;
            }
            Vector2 velocity = external ? collider.ExternalVelocity : collider.Velocity;
            if (velocity == Vector2.zero)
            {
                collider.TmpVelocity = Vector2.zero;
                continue;
            }
            collider.TmpVelocity = velocity * Mathf.Min(Time.deltaTime, MAX_POSITION_UPDATE);
            collider.TmpPosition = collider.Position + collider.TmpVelocity;
            ConstrainToWorld(collider);
        }
    }

    /// <summary>
    /// Replays each character's TmpVelocity from its committed Position in rounds of at most
    /// stepSize on x, then y. Rounds stop when neither axis moved, the remaining displacement is
    /// under 0.001 long, or after 10 rounds. Example: TmpVelocity (1.0, 0) with nothing in the way
    /// moves 0.4, 0.4, then 0.2 and stops with nothing left.
    /// </summary>
    private void SolveUpdate()
    {
        for (int i = 0; i < Characters.Count; i++)
        {
            ICollider collider = Characters[i];
            // Runs before the skip test, so an active character with no displacement commits its
            // unchanged Position; the TmpPosition predicted by NaiveUpdate is dropped and only
            // TmpVelocity carries over.
            collider.TmpPosition = collider.Position;
            if (!collider.Active || !(collider.TmpVelocity.sqrMagnitude >= 1E-06f))
            {
                continue;
            }
            int roundsLeft = 10;
            bool moved;
            do
            {
                moved = false;
                float lengthX = Mathf.Min(stepSize, Mathf.Abs(collider.TmpVelocity.x));
                // A blocked remainder stays in TmpVelocity; when the next round's probes cannot
                // move on either axis, moved stays false and the loop ends.
                moved = CollideInDirection(collider, Vector2.right * Mathf.Sign(collider.TmpVelocity.x), lengthX) || moved;
                float lengthY = Mathf.Min(stepSize, Mathf.Abs(collider.TmpVelocity.y));
                moved = CollideInDirection(collider, Vector2.up * Mathf.Sign(collider.TmpVelocity.y), lengthY) || moved;
            }
            while (moved && collider.TmpVelocity.sqrMagnitude >= 1E-06f && --roundsLeft != 0);
        }
    }

    private void SendCollisionWithJellyControllers(ICollider collider, Rect translatedBounds, Vector2 signedDirection, Vector2 oldPosition)
    {
        collisionWithJellyMessager.Reset(collider, signedDirection, oldPosition);
        realm.JellyManager.VisitJellyControllersWithinRect(translatedBounds, collisionWithJellyMessager);
    }

    private void SendCollisionsWithObjects(ICollider collider, Rect translatedBounds, Vector2 signedDirection, Vector2 oldPosition)
    {
        collisionWithObjectMessager.Reset(collider, signedDirection, oldPosition);
        // Filters by CollisionLayerMask.ObjectCollisionFeedback, not by the character's own
        // LayerMask.
        VisitCollidersWithinRect(translatedBounds, CollisionLayerMask.ObjectCollisionFeedback, collisionWithObjectMessager, signedDirection);
    }

    /// <summary>
    /// Uses the sign of the velocity along one axis; speeds under 0.0001 send nothing. The
    /// committed bounds are nudged 0.001 along signedDirection: if that touches the world collider
    /// the world gets the message and jelly controllers are skipped, while objects get messages
    /// either way.
    /// </summary>
    private void SendCollisionsInDirection(ICollider collider, Vector2 direction, Vector2 oldPosition, bool applyExternalVelocity)
    {
        float speed = Vector2.Dot(direction, (!applyExternalVelocity) ? collider.Velocity : (collider.Velocity + collider.ExternalVelocity));
        if (Mathf.Abs(speed) < 0.0001f)
        {
            return;
        }
        Vector2 signedDirection = Mathf.Sign(speed) * direction;
        Rect bounds = collider.Bounds.Translate(0.001f * signedDirection);
        if (Jellies.CurrentWorld.Collider.Collides(bounds))
        {
            collider.Owner.OnCollide(Jellies.CurrentWorld, signedDirection);
        }
        else
        {
            SendCollisionWithJellyControllers(collider, bounds, signedDirection, oldPosition);
        }
        SendCollisionsWithObjects(collider, bounds, signedDirection, oldPosition);
    }

    /// <summary>
    /// Commits TmpPosition to Position for each active character; the owner must be a
    /// JCharacterController, and on a moving platform ExternalVelocity is left out of the speed
    /// that decides messages.
    /// </summary>
    private void FinalUpdate(bool sendMessages)
    {
        for (int i = 0; i < Characters.Count; i++)
        {
            ICollider collider = Characters[i];
            if (!collider.Active)
            {
                continue;
            }
            Vector2 oldPosition = collider.Position;
            collider.Position = collider.TmpPosition;
            bool applyExternalVelocity = !((JCharacterController)collider.Owner).IsOnMovingPlatform();
            if (sendMessages)
            {
                SendCollisionsInDirection(collider, Vector2.right, oldPosition, applyExternalVelocity);
                SendCollisionsInDirection(collider, Vector2.up, oldPosition, applyExternalVelocity);
            }
        }
    }

    /// <summary>
    /// The second pass starts from the position committed by the first, so the oldPosition its
    /// messages test against is that intermediate position, not the one the frame began with.
    /// </summary>
    public void Update()
    {
        NaiveUpdate(true);
        SolveUpdate();
        FinalUpdate(false);
        NaiveUpdate(false);
        SolveUpdate();
        FinalUpdate(true);
    }

    /// <summary>
    /// Any collider ColliderAtPosition finds counts as a hit; a jelly collider comes back from it
    /// unreleased, so it is released here.
    /// </summary>
    public bool HitTest(Vector2 point, CollisionLayer layerMask)
    {
        if (!IsPositionWithinWorldBounds(point))
        {
            return false;
        }
        ICollider collider = ColliderAtPosition(point, layerMask);
        if (collider == null)
        {
            return false;
        }
        JellyController jellyController = collider.Owner as JellyController;
        if (jellyController != null)
        {
            Jellies.ObjectPool.ReleaseJellyController(jellyController);
        }
        return true;
    }

    private JellyReleaseHitTest jellyReleaseHitTest = new JellyReleaseHitTest();

    private class JellyReleaseHitTest : IColliderVisitor
    {
        /// <summary>
        /// Set by any visit; the visitor never stops early, so every matching collider is visited
        /// and jelly-owned ones are released.
        /// </summary>
        public bool Hit;

        public JellyReleaseHitTest()
        {
        }

        public void Reset()
        {
            Hit = false;
        }

        public void Visit(ICollider collider)
        {
            Hit = true;
            JellyController jellyController = collider.Owner as JellyController;
            if (jellyController != null)
            {
                Jellies.ObjectPool.ReleaseJellyController(jellyController);
            }
        }
    }

    /// <summary>
    /// Uses the default direction, so moving platforms are tested with
    /// IsValidForDirection(Vector2.zero).
    /// </summary>
    public bool HitTest(Rect rect, CollisionLayer layerMask)
    {
        jellyReleaseHitTest.Reset();
        VisitCollidersWithinRect(rect, layerMask, jellyReleaseHitTest);
        return jellyReleaseHitTest.Hit;
    }

    private JellyVisitationVisitor jellyVisitationVisitor = new JellyVisitationVisitor();

    private class JellyVisitationVisitor : IColliderVisitor
    {
        /// <summary>
        /// Sits between JellyManager and the caller's visitor: jelly-owned colliders in the mask
        /// and not touching the world collider are forwarded and not released here, the rest are
        /// released, and colliders without a JellyController owner are dropped.
        /// </summary>
        private IColliderVisitor visitor;
        private CollisionLayer layerMask;

        public JellyVisitationVisitor()
        {
        }

        public void Reset(IColliderVisitor visitor, CollisionLayer layerMask)
        {
            this.visitor = visitor;
            this.layerMask = layerMask;
        }

        public void Visit(ICollider collider)
        {
            JellyController jellyController = collider.Owner as JellyController;
            if (jellyController != null)
            {
                if ((layerMask & jellyController.Collider.Layer) != 0 && IsBoundsWithinWorldBounds(jellyController.Collider.Bounds))
                {
                    visitor.Visit(jellyController.Collider);
                }
                else
                {
                    Jellies.ObjectPool.ReleaseJellyController(jellyController);
                }
            }
        }
    }

    /*
     * visit all colliders within rect
     */
    public void VisitCollidersWithinRect(Rect rect, CollisionLayer layerMask, IColliderVisitor visitor, Vector2 direction = default(Vector2))
    {
        // Colliders touching the world collider are skipped in every group. Characters are
        // selected by the mask bit alone. Object lists check both the list's layer and each
        // collider's own Layer. Moving platforms also need a valid collision direction.
        // Characters are walked from the end, so a visitor may move the visited one to another
        // realm.
        if ((layerMask & CollisionLayer.Characters) != 0)
        {
            for (int i = Characters.Count - 1; i >= 0; i--)
            {
                ICollider collider = Characters[i];
                if (collider.Bounds.HitTest(rect) && IsBoundsWithinWorldBounds(collider.Bounds))
                {
                    visitor.Visit(collider);
                }
            }
        }
        for (int j = 0; j < ObjectLists.Length; j++)
        {
            if ((layerMask & ObjectListsLayers[j]) != 0)
            {
                for (int k = 0; k < ObjectLists[j].Count; k++)
                {
                    ICollider objectCollider = ObjectLists[j][k];
                    if ((layerMask & objectCollider.Layer) != 0 && objectCollider.Bounds.HitTest(rect) && IsBoundsWithinWorldBounds(objectCollider.Bounds))
                    {
                        visitor.Visit(objectCollider);
                    }
                }
            }
        }
        for (int l = 0; l < MovingPlatforms.Count; l++)
        {
            ICollider platformCollider = MovingPlatforms[l];
            if ((layerMask & platformCollider.Layer) != 0 && platformCollider.CollisionDirection.IsValidForDirection(direction) && platformCollider.Bounds.HitTest(rect) && IsBoundsWithinWorldBounds(platformCollider.Bounds))
            {
                visitor.Visit(platformCollider);
            }
        }
        // Jelly controllers are visited last, after characters, object lists and moving platforms.
        jellyVisitationVisitor.Reset(visitor, layerMask);
        realm.JellyManager.VisitJellyControllersWithinRect(rect, jellyVisitationVisitor);
    }

    public void CollidersAtPosition(Vector2 position, CollisionLayer layerMask, IColliderVisitor visitor)
    {
        // Unlike the rect query, this skips moving platforms and the per-collider world test, and
        // considers only the one jelly controller at the point.
        if (!IsPositionWithinWorldBounds(position))
        {
            return;
        }
        if ((layerMask & CollisionLayer.Characters) != 0)
        {
            for (int i = 0; i < Characters.Count; i++)
            {
                ICollider collider = Characters[i];
                if (collider.Bounds.HitTest(position))
                {
                    visitor.Visit(collider);
                }
            }
        }
        for (int j = 0; j < ObjectLists.Length; j++)
        {
            if ((layerMask & ObjectListsLayers[j]) != 0)
            {
                for (int k = 0; k < ObjectLists[j].Count; k++)
                {
                    ICollider objectCollider = ObjectLists[j][k];
                    if ((layerMask & objectCollider.Layer) != 0 && objectCollider.Bounds.HitTest(position))
                    {
                        visitor.Visit(objectCollider);
                    }
                }
            }
        }
        JellyController jellyController = realm.JellyManager.JellyControllerAtPosition(position);
        if (jellyController != null)
        {
            if ((layerMask & jellyController.Collider.Layer) != 0)
            {
                visitor.Visit(jellyController.Collider);
            }
            else
            {
                Jellies.ObjectPool.ReleaseJellyController(jellyController);
            }
        }
    }

    public bool GridObjectHitTestWithinRect(Rect rect, CollisionLayer layerMask)
    {
        // Tests grid cells through each owner's GridHitTest rather than collider bounds, and
        // filters by the list's layer only, not each collider's Layer; owners must be JObjects,
        // and the first hit returns.
        for (int i = 0; i < ObjectLists.Length; i++)
        {
            if ((layerMask & ObjectListsLayers[i]) != 0)
            {
                for (int j = 0; j < ObjectLists[i].Count; j++)
                {
                    ICollider collider = ObjectLists[i][j];
                    JObject jObject = (JObject)collider.Owner;
                    if (jObject.GridHitTest(rect))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public MovingPlatform SphereMovingPlatformsAtPosition(Vector2 position)
    {
        // Treats each platform as a circle centred on its bounds and passing through their
        // corners. Example: 2 by 1 bounds give a squared radius of 1.25, so a point 1.1 from the
        // centre (1.21) is inside. The first match in registration order wins, returning null if
        // its owner is not a MovingPlatform.
        for (int i = 0; i < MovingPlatforms.Count; i++)
        {
            ICollider collider = MovingPlatforms[i];
            float sqrRadius = (collider.Bounds.center - collider.Bounds.min).sqrMagnitude;
            float sqrDistance = (collider.Bounds.center - position).sqrMagnitude;
            if (sqrDistance < sqrRadius)
            {
                return collider.Owner as MovingPlatform;
            }
        }
        return null;
    }

    public void GridObjectsWithinRect(Rect rect, CollisionLayer layerMask, IObjectVisitor objectVisitor)
    {
        // Same filtering as GridObjectHitTestWithinRect, but every matching owner is visited
        // instead of stopping at the first.
        for (int i = 0; i < ObjectLists.Length; i++)
        {
            if ((layerMask & ObjectListsLayers[i]) != 0)
            {
                for (int j = 0; j < ObjectLists[i].Count; j++)
                {
                    ICollider collider = ObjectLists[i][j];
                    JObject jObject = (JObject)collider.Owner;
                    if (jObject.GridHitTest(rect))
                    {
                        objectVisitor.Visit(jObject);
                    }
                }
            }
        }
    }

    public bool GridObjectHitTestAtPosition(Vector2 position, CollisionLayer layerMask)
    {
        for (int i = 0; i < ObjectLists.Length; i++)
        {
            if ((layerMask & ObjectListsLayers[i]) != 0)
            {
                for (int j = 0; j < ObjectLists[i].Count; j++)
                {
                    ICollider collider = ObjectLists[i][j];
                    JObject jObject = (JObject)collider.Owner;
                    if (jObject.GridHitTest(position))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /*
     * get JObjects at a certain grid position
     */
    public void GridObjectsAtPosition(Vector2 position, CollisionLayer layerMask, IObjectVisitor objectVisitor)
    {
        for (int i = 0; i < ObjectLists.Length; i++)
        {
            if ((layerMask & ObjectListsLayers[i]) != 0)
            {
                for (int j = 0; j < ObjectLists[i].Count; j++)
                {
                    ICollider collider = ObjectLists[i][j];
                    JObject jObject = (JObject)collider.Owner;
                    if (jObject.GridHitTest(position))
                    {
                        objectVisitor.Visit(jObject);
                    }
                }
            }
        }
    }

    /*
     * given the position - find the collider
     */
    public ICollider ColliderAtPosition(Vector2 position, CollisionLayer layerMask)
    {
        // Returns the first hit in a fixed order: characters, then object lists in ObjectLists
        // order, then the jelly controller at the point. A returned jelly collider is left for the
        // caller to release, as HitTest does; one outside the mask is released before null is
        // returned.
        if (!IsPositionWithinWorldBounds(position))
        {
            return null;
        }
        if ((layerMask & CollisionLayer.Characters) != 0)
        {
            for (int i = 0; i < Characters.Count; i++)
            {
                ICollider collider = Characters[i];
                if (collider.Bounds.HitTest(position))
                {
                    return collider;
                }
            }
        }
        for (int j = 0; j < ObjectLists.Length; j++)
        {
            if ((layerMask & ObjectListsLayers[j]) != 0)
            {
                for (int k = 0; k < ObjectLists[j].Count; k++)
                {
                    ICollider objectCollider = ObjectLists[j][k];
                    if ((layerMask & objectCollider.Layer) != 0 && objectCollider.Bounds.HitTest(position))
                    {
                        return objectCollider;
                    }
                }
            }
        }
        JellyController jellyController = realm.JellyManager.JellyControllerAtPosition(position);
        if (jellyController != null)
        {
            if ((layerMask & jellyController.Collider.Layer) != 0)
            {
                return jellyController.Collider;
            }
            Jellies.ObjectPool.ReleaseJellyController(jellyController);
        }
        return null;
    }

    /*
     * Check for out-of-bounds colliders
     */
    public static bool IsBoundsWithinWorldBounds(Rect bounds)
    {
        // True when the world's own collider reports no collision with the bounds.
        return !Jellies.CurrentWorld.Collider.Collides(bounds);
    }

    public bool IsPositionWithinWorldBounds(Vector3 position)
    {
        return Jellies.CurrentWorld.Bounds.Contains(position);
    }

    public Vector3 PositionConstrainedToWorldBounds(Vector3 position)
    {
        // Keeps x and y 0.001 inside each edge of the world rectangle; z is returned unchanged.
        Rect bounds = Jellies.CurrentWorld.Bounds;
        float inset = 0.001f;
        position.x = Mathf.Clamp(position.x, bounds.min.x + inset, bounds.max.x - inset);
        position.y = Mathf.Clamp(position.y, bounds.min.y + inset, bounds.max.y - inset);
        return position;
    }

    public Vector3 DistanceOutsideWorldBounds(Rect bounds)
    {
        // Signed overshoot per axis: negative past the min edge, positive past the max edge, zero
        // inside. Example: world x 0 to 10 and bounds x -0.2 to 0.6 give -0.2; bounds overhanging
        // both edges sum both terms, so -1 to 11 gives 0. z is always 0.
        Rect worldBounds = Jellies.CurrentWorld.Bounds;
        Vector3 result = Vector3.zero;
        Vector2 pastMin = bounds.min - worldBounds.min;
        Vector2 pastMax = bounds.max - worldBounds.max;
        result.x = Mathf.Min(pastMin.x, 0f) + Mathf.Max(pastMax.x, 0f);
        result.y = Mathf.Min(pastMin.y, 0f) + Mathf.Max(pastMax.y, 0f);
        return result;
    }
}
