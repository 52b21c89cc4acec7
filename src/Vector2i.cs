/// <summary>
/// A grid position or size in whole cells.
/// </summary>
public struct Vector2i
{
	public int X;
	public int Y;

	public Vector2i(int x, int y)
	{
		X = x;
		Y = y;
	}

	/// <summary>
	/// Each coordinate divided by d (integer division).
	/// </summary>
	public static Vector2i operator /(Vector2i a, int d)
	{
		return new Vector2i(a.X / d, a.Y / d);
	}
}
