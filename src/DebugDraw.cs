/*
 * Draws a rect's outline as four debug lines, joining its corners in turn and closing back at the
 * first.
 */
using UnityEngine;

public static class DebugDraw
{
	/// <summary>
	/// The rect's four edges as Debug lines.
	/// </summary>
	public static void Rect(Rect rect, Color color)
	{
		// The corners go in order around the rect, so each line joins neighbouring corners and
		// none crosses the middle.
		Vector3 a = new Vector3(rect.xMin, rect.yMin);
		Vector3 b = new Vector3(rect.xMax, rect.yMin);
		Vector3 c = new Vector3(rect.xMax, rect.yMax);
		Vector3 d = new Vector3(rect.xMin, rect.yMax);
		Debug.DrawLine(a, b, color);
		Debug.DrawLine(b, c, color);
		Debug.DrawLine(c, d, color);
		Debug.DrawLine(d, a, color);
	}
}
