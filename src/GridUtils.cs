using UnityEngine;

public static class GridUtils
{
	/// <summary>
	/// The cell holding the point: each coordinate floored (-0.5 gives -1).
	/// </summary>
	public static Vector2 PositionToGridPosition(Vector2 position)
	{
		return new Vector2(Mathf.Floor(position.x), Mathf.Floor(position.y));
	}
}
