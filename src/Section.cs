using UnityEngine;

/// <summary>
/// The jelly cells of one realm and the mesh that draws them.
/// </summary>
public class Section
{
	public Section()
	{
		Vector2i size = Jellies.Settings.SectionSize;
		Matrix = new JellyMatrix(size);
		Bounds = new Rect(0f, 0f, size.X, size.Y);
		Mesh = new JellyMatrixMesh();
		Mesh.InitMatrix(Matrix, Bounds);
	}

	public JellyMatrix Matrix { get; private set; }

	public JellyMatrixMesh Mesh { get; private set; }

	public Rect Bounds { get; private set; }

	/// <summary>
	/// Draws the nodes inside frustum (game-world rect) and advances their blends.
	/// </summary>
	public void Render(Rect frustum)
	{
		Mesh.Render(frustum);
	}

	public static CompoundType InsideBaseJellyCompundType
	{
		get { return new CompoundType(JellyType.HouseBase, JellyType.Empty, JellyType.Empty, JellyType.Empty); }
	}
}
