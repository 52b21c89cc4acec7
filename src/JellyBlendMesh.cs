using UnityEngine;

/// <summary>
/// A cell's mesh morphing between two blend meshes (pooled by ObjectPool). Blend(t) lerps the
/// vertices (unclamped, so a curve may overshoot) and applies Color32 and Uv2.
/// </summary>
public class JellyBlendMesh
{
	static readonly Vector3 cellCentre = new Vector3(0.5f, 0.5f, 0f);

	public JellyRenderType CurrentRenderType;
	public int CurrentSort;
	public Color32[] Color32;
	public Vector2[] Uv2;

	readonly Mesh mesh = new Mesh();
	Vector3[] from;
	Vector3[] to;
	Vector3[] current;

	/// <summary>
	/// From a moved by offset and scaled by scale about the cell centre, to b as it is.
	/// </summary>
	public void SetBlendMeshes(BlendMeshData a, BlendMeshData b, Vector3 offset, Vector3 scale)
	{
		Set(Moved(a, offset, scale), b.vertices, b);
	}

	/// <summary>
	/// From a to b, both as they are.
	/// </summary>
	public void SetBlendMeshes(BlendMeshData a, BlendMeshData b)
	{
		Set(a.vertices, b.vertices, b);
	}

	/// <summary>
	/// From a as it is, to b moved by offset and scaled by scale about the cell centre.
	/// </summary>
	public void SetBlendMeshesTo(BlendMeshData a, BlendMeshData b, Vector3 offset, Vector3 scale)
	{
		Set(a.vertices, Moved(b, offset, scale), b);
	}

	/// <summary>
	/// From where the running blend is now, to target.
	/// </summary>
	public void SetFromCurrentBlendMesh(BlendMeshData target)
	{
		Set(current, target.vertices, target);
	}

	public Mesh Blend(float t)
	{
		for (int i = 0; i < current.Length; i++)
			current[i] = Vector3.LerpUnclamped(from[i], to[i], t);
		mesh.vertices = current;
		mesh.colors32 = Color32;
		mesh.uv2 = Uv2;
		return mesh;
	}

	public Mesh GetMesh()
	{
		return mesh;
	}

	void Set(Vector3[] from, Vector3[] to, BlendMeshData target)
	{
		this.from = from;
		this.to = to;
		current = (Vector3[])from.Clone();
		mesh.Clear();
		mesh.vertices = current;
		mesh.triangles = target.triangles;
		mesh.uv = target.uv;
	}

	static Vector3[] Moved(BlendMeshData data, Vector3 offset, Vector3 scale)
	{
		Vector3[] moved = new Vector3[data.vertices.Length];
		for (int i = 0; i < moved.Length; i++)
			moved[i] = cellCentre + Vector3.Scale(data.vertices[i] - cellCentre, scale) + offset;
		return moved;
	}
}
