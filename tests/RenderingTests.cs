/*
 * Each test builds a section-sized JellyMatrix, sets a few cells, loads the whole section into a
 * fresh JellyMatrixMesh with InitMatrix, then renders through a frustum and checks the draw calls
 * collected in Graphics.Draws. A test can change a cell after loading, flag it with
 * SetAnimationFlag and push the change with UpdateMesh, then run frames through PlayerLoop to
 * finish the change.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// JellyMatrixMesh drawn with the rendering parts: a fresh mesh over a section-sized matrix.
/// Section nodes use the stencil, so materials are named "TYPE Stencil[ NoEdge]".
/// </summary>
public class RenderingTests
{
	readonly JellyMatrix matrix;
	readonly JellyMatrixMesh mesh;
	readonly Rect all;

	public RenderingTests()
	{
		GameFixture.StartGame();
		Vector2i size = Jellies.Settings.SectionSize;
		all = new Rect(0, 0, size.X, size.Y);
		matrix = new JellyMatrix(size);
		mesh = new JellyMatrixMesh();
	}

	/// <summary>
	/// Packs one jelly type and a connection mask into cell data, with the other three compound
	/// slots empty; in these tests mask 255 gives the NoEdge material and 0 the plain one.
	/// </summary>
	static long Cell(JellyType type, int connection)
	{
		return Jelly.DataFromConnectionAndType(connection, new CompoundType(type, JellyType.Empty, JellyType.Empty, JellyType.Empty));
	}

	List<DrawCall> Render(Rect frustum)
	{
		// Graphics.Draws keeps growing across renders, so it is cleared first; the shared list is
		// returned, so the next Render also empties any list a test is still holding.
		Graphics.Draws.Clear();
		mesh.Render(frustum);
		return Graphics.Draws;
	}

	[Fact]
	public void FilledNodeDrawsOneFullQuad()
	{
		for (int y = 0; y < 8; y++)
			for (int x = 0; x < 8; x++)
				matrix[x, y] = Cell(JellyType.Red, 255);
		mesh.InitMatrix(matrix, all);

		DrawCall draw = Assert.Single(Render(all));
		Assert.Equal(4, draw.mesh.vertexCount);
		// The 8x8 block of fully connected cells merges into one quad whose far corner sits at (8,
		// 8).
		Assert.Equal(new Vector3(8, 8, 0), draw.mesh.vertices[3]);
		Assert.Equal("RED Stencil NoEdge", draw.material.name);
	}

	[Fact]
	public void BatchesSplitByRenderTypeAndNoEdge()
	{
		matrix[0, 0] = Cell(JellyType.Red, 255);
		matrix[1, 0] = Cell(JellyType.Red, 0);
		matrix[2, 0] = Cell(JellyType.Green, 0);
		mesh.InitMatrix(matrix, all);

		var names = new List<string>();
		foreach (DrawCall draw in Render(all))
			names.Add(draw.material.name);
		names.Sort();
		// Sorted because the tests don't fix the order of the batches.
		Assert.Equal(new[] { "GREEN Stencil", "RED Stencil", "RED Stencil NoEdge" }, names);
	}

	[Fact]
	public void ChangeBlendsThenEndsInCombinedMesh()
	{
		matrix[0, 0] = Cell(JellyType.Red, 0);
		mesh.InitMatrix(matrix, all);
		matrix[1, 0] = Cell(JellyType.Red, 0);
		mesh.SetAnimationFlag(new Vector2(1, 0), JellyAnimationFlag.APPEAR_AS_MOVED);
		mesh.UpdateMesh(all);

		// While blending each tile draws its own mesh, and the drop fires its particles.
		Assert.Equal(2, Render(all).Count);
		Assert.True(Jellies.Particles.DroppedJelly.System.isPlaying);

		PlayerLoop.RunFrames(30);
		Render(all);
		// Only the second render after the frames is checked.
		DrawCall combined = Assert.Single(Render(all));
		// Eight vertices means the two cells' quads, four each, now share one mesh.
		Assert.Equal(8, combined.mesh.vertexCount);
	}

	[Fact]
	public void NodesOutsideTheFrustumAreCulled()
	{
		matrix[0, 0] = Cell(JellyType.Blue, 0);
		matrix[63, 63] = Cell(JellyType.Blue, 0);
		mesh.InitMatrix(matrix, all);

		// The 4x4 frustum at the origin covers only cell (0, 0), so the node at (63, 63) is culled
		// and the one draw starts at the origin.
		DrawCall draw = Assert.Single(Render(new Rect(0, 0, 4, 4)));
		Assert.Equal(Vector3.zero, draw.mesh.vertices[0]);
	}
}
