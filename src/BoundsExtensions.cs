using UnityEngine;

public static class BoundsExtensions
{
	/// <summary>
	/// The bounds' x and y extent as a rect.
	/// </summary>
	public static Rect RectFromBounds(this Bounds bounds)
	{
		return new Rect(bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y);
	}
}
