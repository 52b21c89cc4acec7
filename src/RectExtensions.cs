using UnityEngine;

public static class RectExtensions
{
	public static Rect Translate(this Rect rect, Vector2 offset)
	{
		return new Rect(rect.position + offset, rect.size);
	}

	/// <summary>
	/// Strict overlap: rects that only touch at an edge do not hit.
	/// </summary>
	public static bool HitTest(this Rect rect, Rect other)
	{
		return rect.xMin < other.xMax && other.xMin < rect.xMax && rect.yMin < other.yMax && other.yMin < rect.yMax;
	}

	/// <summary>
	/// The point is in [min, max) on both axes.
	/// </summary>
	public static bool HitTest(this Rect rect, Vector2 point)
	{
		return point.x >= rect.xMin && point.x < rect.xMax && point.y >= rect.yMin && point.y < rect.yMax;
	}

	/// <summary>
	/// Grows each side by amount.
	/// </summary>
	public static Rect Expand(this Rect rect, float amount)
	{
		return Rect.MinMaxRect(rect.xMin - amount, rect.yMin - amount, rect.xMax + amount, rect.yMax + amount);
	}

	/// <summary>
	/// The smallest rect holding both.
	/// </summary>
	public static Rect Encapsulate(this Rect rect, Rect other)
	{
		return Rect.MinMaxRect(Mathf.Min(rect.xMin, other.xMin), Mathf.Min(rect.yMin, other.yMin), Mathf.Max(rect.xMax, other.xMax), Mathf.Max(rect.yMax, other.yMax));
	}

	/// <summary>
	/// Other lies fully inside rect (edges may touch).
	/// </summary>
	public static bool Contains(this Rect rect, Rect other)
	{
		return other.xMin >= rect.xMin && other.xMax <= rect.xMax && other.yMin >= rect.yMin && other.yMax <= rect.yMax;
	}
}
