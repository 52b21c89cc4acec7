using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws jelly meshes through Graphics.DrawMesh. Materials are plain placeholders made on first
/// use, one per render type, stencil, edge and sort; the sort is added to the geometry render
/// queue (2000), so background blends (sort 10) draw after the rest.
/// </summary>
public class JelliesRenderer
{
	const int GeometryQueue = 2000;

	readonly Dictionary<(JellyRenderType, bool, bool, int), Material> materials = new Dictionary<(JellyRenderType, bool, bool, int), Material>();
	Material topgrowthMaterial;

	public void RenderJellyMesh(JellyRenderType type, Mesh mesh, Vector3 position, Vector3 scale, int layer, int sort, bool stencil, bool noEdge = false)
	{
		Graphics.DrawMesh(mesh, Matrix4x4.TRS(position, Quaternion.identity, scale), GetMaterial(type, stencil, noEdge, sort), layer);
	}

	public void RenderJellyMesh(JellyRenderType type, Mesh mesh, Vector3 position, int layer, bool stencil)
	{
		RenderJellyMesh(type, mesh, position, Vector3.one, layer, 0, stencil);
	}

	/// <summary>
	/// Draws topgrowth decorations at position, moved to depth z.
	/// </summary>
	public void RenderJellyTopgrowthMesh(Mesh mesh, Vector3 position, float z, Vector3 scale, int layer)
	{
		if (topgrowthMaterial == null)
			topgrowthMaterial = NewMaterial("Jellies/Topgrowth", "TOPGROWTH", GeometryQueue);
		position.z = z;
		Graphics.DrawMesh(mesh, Matrix4x4.TRS(position, Quaternion.identity, scale), topgrowthMaterial, layer);
	}

	Material GetMaterial(JellyRenderType type, bool stencil, bool noEdge, int sort)
	{
		Material material;
		if (!materials.TryGetValue((type, stencil, noEdge, sort), out material))
		{
			string variant = (stencil ? " Stencil" : "") + (noEdge ? " NoEdge" : "");
			string shader = type == JellyRenderType.MULTI ? "Jellies/JellyMulti" : "Jellies/Jelly";
			material = NewMaterial(shader + variant, type + variant, GeometryQueue + sort);
			materials[(type, stencil, noEdge, sort)] = material;
		}
		return material;
	}

	static Material NewMaterial(string shader, string name, int renderQueue)
	{
		Material material = new Material(Shader.Find(shader));
		material.name = name;
		material.renderQueue = renderQueue;
		return material;
	}
}
