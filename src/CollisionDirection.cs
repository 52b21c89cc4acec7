using System;
using UnityEngine;

/// <summary>
/// The motions a collider stops: Down stops what moves down onto it (its top).
/// </summary>
[Flags]
public enum CollisionDirection
{
	None = 0,
	Up = 1,
	Down = 2,
	Left = 4,
	Right = 8,
	All = Up | Down | Left | Right,
}

public static class CollisionDirectionExtensions
{
	/// <summary>
	/// True when the collider stops a motion along direction; a zero direction (a plain area
	/// query) is valid for any collider.
	/// </summary>
	public static bool IsValidForDirection(this CollisionDirection collisionDirection, Vector2 direction)
	{
		CollisionDirection motion = (direction.y < 0f ? CollisionDirection.Down : direction.y > 0f ? CollisionDirection.Up : CollisionDirection.None)
			| (direction.x < 0f ? CollisionDirection.Left : direction.x > 0f ? CollisionDirection.Right : CollisionDirection.None);
		return motion == CollisionDirection.None || (collisionDirection & motion) != 0;
	}
}
