/// <summary>
/// The long cells (see Jelly) of a section or a jelly group, row by row; 0 = empty.
/// </summary>
public class JellyMatrix
{
	readonly long[] cells;

	public JellyMatrix(Vector2i size)
	{
		Size = size;
		cells = new long[size.X * size.Y];
	}

	public Vector2i Size { get; private set; }

	public long this[int index]
	{
		get { return cells[index]; }
		set { cells[index] = value; }
	}

	public long this[int x, int y]
	{
		get { return cells[XYToI(x, y)]; }
		set { cells[XYToI(x, y)] = value; }
	}

	public int XYToI(int x, int y)
	{
		return y * Size.X + x;
	}

	public bool IsEmpty(int index)
	{
		return cells[index] == 0;
	}

	public bool IsEmpty(int x, int y)
	{
		return IsEmpty(XYToI(x, y));
	}

	public bool Contains(int x, int y)
	{
		return x >= 0 && y >= 0 && x < Size.X && y < Size.Y;
	}

	/// <summary>
	/// Recomputes the connection of every filled cell from xMin,yMin to xMax,yMax (inclusive,
	/// clipped to the matrix) from its eight neighbours.
	/// </summary>
	public void UpdateConnections(int xMin, int yMin, int xMax, int yMax)
	{
		for (int y = System.Math.Max(yMin, 0); y <= System.Math.Min(yMax, Size.Y - 1); y++)
		{
			for (int x = System.Math.Max(xMin, 0); x <= System.Math.Min(xMax, Size.X - 1); x++)
			{
				if (IsEmpty(x, y))
					continue;
				CompoundType type = Jelly.CompoundTypeFromInt64(this[x, y]);
				int connection = 0;
				for (int i = 0; i < 8; i++)
				{
					int nx = x + Jelly.NeighbourX[i], ny = y + Jelly.NeighbourY[i];
					if (Contains(nx, ny) && !IsEmpty(nx, ny) && Jelly.CompoundTypeFromInt64(this[nx, ny]) == type)
						connection |= 1 << i;
				}
				this[x, y] = Jelly.DataFromConnectionAndType(connection, type);
			}
		}
	}
}
