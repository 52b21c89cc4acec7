using UnityEngine;

/// <summary>
/// The vertex data of a connection shape that a JellyBlendMesh blends from or to.
/// </summary>
public class BlendMeshData
{
	public Vector3[] vertices;
	public int[] triangles;
	public Vector2[] uv;

	public BlendMeshData(Mesh mesh)
	{
		vertices = mesh.vertices;
		triangles = mesh.triangles;
		uv = mesh.uv;
	}
}
