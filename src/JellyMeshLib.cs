using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The jelly meshes. Placeholder art: every connection shape is the same 1x1 quad over its cell.
/// Colour and uv2 buffers are cached per compound type (or fill count) and vertex count.
/// </summary>
public class JellyMeshLib
{
	readonly MeshHolderPool[] pools = new MeshHolderPool[256];
	readonly BlendMeshData[] blendMeshes = new BlendMeshData[256];
	readonly Dictionary<(CompoundType, int), ColorBuffer> colorBuffers = new Dictionary<(CompoundType, int), ColorBuffer>();
	readonly Dictionary<(int, int), Vector2[]> uvBuffers = new Dictionary<(int, int), Vector2[]>();

	/// <summary>
	/// A new quad from (x0, y0) to (x1, y1), facing the camera.
	/// </summary>
	public static Mesh Quad(float x0, float y0, float x1, float y1)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(x0, y0), new Vector3(x1, y0), new Vector3(x0, y1), new Vector3(x1, y1) };
		mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		return mesh;
	}

	/// <summary>
	/// A new quad the size of one JellyMatrixMesh node, from its lower-left corner.
	/// </summary>
	public Mesh GetFullQuadMesh()
	{
		Vector2i size = Jellies.Settings.SectionSize / JellyMatrixMesh.nodeWidthCount;
		return Quad(0f, 0f, size.X, size.Y);
	}

	/// <summary>
	/// Grass's decoration (Jelly.GetValidTopGrowth): one per library, so the mesh compares it by
	/// reference. Placeholder quad above one cell: centred on x, growing up from y 0.
	/// </summary>
	public readonly TopgrowthBlueprint GrassTopgrowth = new TopgrowthBlueprint { mesh = Quad(-0.5f, 0f, 0.5f, 0.25f) };

	public MeshHolderPool GetMeshPoolByConnectionIndex(int index)
	{
		if (pools[index] == null)
			pools[index] = new MeshHolderPool();
		return pools[index];
	}

	public BlendMeshData GetBlendMeshByConnectionIndex(int index)
	{
		if (blendMeshes[index] == null)
			blendMeshes[index] = new BlendMeshData(Quad(0f, 0f, 1f, 1f));
		return blendMeshes[index];
	}

	/// <summary>
	/// Every vertex's colour carries the four slot types of the compound type in r, g, b, a.
	/// </summary>
	public ColorBuffer GetColorBuffer(CompoundType type, int vertexCount)
	{
		ColorBuffer colors;
		if (!colorBuffers.TryGetValue((type, vertexCount), out colors))
		{
			colors = new ColorBuffer { buffer = new Color32[vertexCount] };
			Color32 color = new Color32((byte)type[0], (byte)type[1], (byte)type[2], (byte)type[3]);
			for (int i = 0; i < vertexCount; i++)
				colors.buffer[i] = color;
			colorBuffers[(type, vertexCount)] = colors;
		}
		return colors;
	}

	/// <summary>
	/// Every vertex's uv2 is (filled, 0): the fill count that the MULTI material reads.
	/// </summary>
	public Vector2[] GetUvBuffer(int filled, int vertexCount)
	{
		Vector2[] uvs;
		if (!uvBuffers.TryGetValue((filled, vertexCount), out uvs))
		{
			uvs = new Vector2[vertexCount];
			for (int i = 0; i < vertexCount; i++)
				uvs[i] = new Vector2(filled, 0f);
			uvBuffers[(filled, vertexCount)] = uvs;
		}
		return uvs;
	}
}

/// <summary>
/// A cached colour buffer (JellyMeshLib.GetColorBuffer).
/// </summary>
public class ColorBuffer
{
	public Color32[] buffer;
}
