using UnityEngine;

/// <summary>
/// Reads and changes the jelly cells of one realm's section. Positions are game-world positions;
/// a cell is the unit square at its floored coordinates. Each change flags the changed cells for
/// the section's mesh, recomputes the connections around them and updates the mesh there.
/// </summary>
public class JellyManager
{
	readonly Section section;

	public JellyManager(Section section)
	{
		this.section = section;
	}

	JellyMatrix Matrix { get { return section.Matrix; } }

	/// <summary>
	/// The jelly at the cell, or null when the cell is empty or outside the section.
	/// </summary>
	public Jelly JellyAtPosition(Vector2 position)
	{
		int x = Mathf.FloorToInt(position.x), y = Mathf.FloorToInt(position.y);
		return Matrix.Contains(x, y) && !Matrix.IsEmpty(x, y) ? new Jelly(Matrix[x, y]) : null;
	}

	/// <summary>
	/// A pooled controller for the cell (the caller releases it), or null when the cell is empty
	/// or outside the section.
	/// </summary>
	public JellyController JellyControllerAtPosition(Vector2 position)
	{
		int x = Mathf.FloorToInt(position.x), y = Mathf.FloorToInt(position.y);
		if (!Matrix.Contains(x, y) || Matrix.IsEmpty(x, y))
			return null;
		return Jellies.ObjectPool.AcquireJellyController(Matrix[x, y], new Vector2(x, y));
	}

	/// <summary>
	/// Hands the visitor the collider of a pooled controller for each filled cell overlapping
	/// rect (touching edges do not count); the visitor releases each controller.
	/// </summary>
	public void VisitJellyControllersWithinRect(Rect rect, CollisionSystem.IColliderVisitor visitor)
	{
		int yMax = Mathf.Min(Mathf.FloorToInt(rect.yMax), Matrix.Size.Y - 1);
		int xMax = Mathf.Min(Mathf.FloorToInt(rect.xMax), Matrix.Size.X - 1);
		for (int y = Mathf.Max(Mathf.FloorToInt(rect.yMin), 0); y <= yMax; y++)
		{
			for (int x = Mathf.Max(Mathf.FloorToInt(rect.xMin), 0); x <= xMax; x++)
			{
				if (!Matrix.IsEmpty(x, y) && new Rect(x, y, 1f, 1f).HitTest(rect))
					visitor.Visit(Jellies.ObjectPool.AcquireJellyController(Matrix[x, y], new Vector2(x, y)).Collider);
			}
		}
	}

	/// <summary>
	/// Clears the cell with flag (the mesh fires DestroyJelly unless it is REMOVE_AS_PICKED_UP).
	/// Nothing happens for an empty cell or one outside the section. b: no caller gives it a
	/// meaning (a bomb passes true), so it changes nothing.
	/// </summary>
	public void RemoveJellyAtPosition(Vector2 position, JellyAnimationFlag flag, bool b = false)
	{
		int x = Mathf.FloorToInt(position.x), y = Mathf.FloorToInt(position.y);
		if (!Matrix.Contains(x, y) || Matrix.IsEmpty(x, y))
			return;
		int connection = Jelly.ConnectionFromInt64(Matrix[x, y]);
		Matrix[x, y] = 0;
		section.Mesh.SetAnimationFlag(new Vector2(x, y), flag, connection);
		Changed(x, y, x, y);
	}

	/// <summary>
	/// Writes the group's jellies with their lower-left at the grid position (cells outside the
	/// section are left out), each flagged with flag and its connection within the group; the
	/// group is used up (Deinit). a and b: no caller gives them a meaning, so they change nothing.
	/// </summary>
	public void DropJellyGroupControllerAtPosition(JellyGroupController controller, Vector2 position, JellyAnimationFlag flag, bool a, bool b)
	{
		int gx = Mathf.FloorToInt(position.x), gy = Mathf.FloorToInt(position.y);
		JellyMatrix group = controller.Matrix;
		for (int j = 0; j < group.Size.Y; j++)
		{
			for (int i = 0; i < group.Size.X; i++)
			{
				if (group.IsEmpty(i, j) || !Matrix.Contains(gx + i, gy + j))
					continue;
				Matrix[gx + i, gy + j] = group[i, j];
				section.Mesh.SetAnimationFlag(new Vector2(gx + i, gy + j), flag, Jelly.ConnectionFromInt64(group[i, j]));
			}
		}
		Changed(gx, gy, gx + group.Size.X - 1, gy + group.Size.Y - 1);
		controller.Deinit();
	}

	/// <summary>
	/// After the cells from xMin,yMin to xMax,yMax changed: their and their neighbours'
	/// connections, then the mesh over that area.
	/// </summary>
	void Changed(int xMin, int yMin, int xMax, int yMax)
	{
		Matrix.UpdateConnections(xMin - 1, yMin - 1, xMax + 1, yMax + 1);
		section.Mesh.UpdateMesh(Rect.MinMaxRect(xMin - 1, yMin - 1, xMax + 2, yMax + 2));
	}
}
