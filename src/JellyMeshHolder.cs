using UnityEngine;

/// <summary>
/// A mesh of one connection shape, taken from its MeshHolderPool and returned there.
/// </summary>
public class JellyMeshHolder
{
	public Mesh Mesh;
	public JellyRenderType CurrentRenderType;

	readonly MeshHolderPool pool;

	public JellyMeshHolder(MeshHolderPool pool, Mesh mesh)
	{
		this.pool = pool;
		Mesh = mesh;
	}

	public void Return()
	{
		pool.Return(this);
	}
}
