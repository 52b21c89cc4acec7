using UnityEngine;

/// <summary>
/// Draws a jelly group through one JellyMatrixMesh.Node of the group's size (no stencil).
/// </summary>
public class JellyGroupView
{
	readonly JellyMatrixMesh.Node node;
	readonly Vector2 size;

	public JellyGroupView(JellyMatrix matrix)
	{
		size = new Vector2(matrix.Size.X, matrix.Size.Y);
		node = new JellyMatrixMesh.Node(new Vector2i(0, 0), matrix.Size, false);
		node.Init(Vector3.zero);
		node.UpdateCombineMesh(matrix);
	}

	public bool RenderTopgrowth { get; set; } = true;

	/// <summary>
	/// Draws the group with its lower-left at position when scale is 1; scale shrinks or grows it
	/// about the group's centre.
	/// </summary>
	public void Render(Vector2 position, float z, float scale, int layer)
	{
		node.RenderCombinedMeshes(position + size * ((1f - scale) / 2f), z, Vector3.one * scale, RenderTopgrowth, layer);
	}

	/// <summary>
	/// Gives the node's batches back to the pool.
	/// </summary>
	public void Deinit()
	{
		node.Reset();
	}
}
