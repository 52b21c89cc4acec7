using System;

[Flags]
public enum CollisionLayer
{
	Objects = 1,
	BlockingObjects = 2,
	CollectibleObjects = 4,
	JellyBehaviourObjects = 8,
	ClimbableObjects = 16,
	Characters = 32,
	MovingPlatforms = 64,
	Jellies = 128,
}

public static class CollisionLayerMask
{
	/// <summary>
	/// The five object layers (CollisionSystem's object lists): a character is told of touching
	/// any object, blocking or not.
	/// </summary>
	public const CollisionLayer ObjectCollisionFeedback = CollisionLayer.Objects | CollisionLayer.BlockingObjects | CollisionLayer.CollectibleObjects | CollisionLayer.JellyBehaviourObjects | CollisionLayer.ClimbableObjects;

	public const CollisionLayer ObjectsAndJelliesMask = ObjectCollisionFeedback | CollisionLayer.Jellies;
}
