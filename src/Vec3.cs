/*
 * Joins a 2D vector's x and y with the given z.
 */
using UnityEngine;

public static class Vec3
{
	public static Vector3 New(Vector2 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}
}
