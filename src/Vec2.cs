using UnityEngine;

public static class Vec2
{
	/// <summary>
	/// The x and y of v (z dropped).
	/// </summary>
	public static Vector2 New(Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}
}
