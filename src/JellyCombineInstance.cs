using UnityEngine;

/// <summary>
/// One mesh at a grid position in a JellyCombineInstanceList (pooled by ObjectPool).
/// </summary>
public class JellyCombineInstance<T> : IReusable
{
	public JellyCombineInstance<T> Next;
	public T Mesh;
	public Vector2 pos;

	/// <summary>
	/// Drops the link, so an instance reused as a list's only entry ends the list. Mesh is kept:
	/// the combine loops read it after releasing the instance.
	/// </summary>
	public void PrepareForReuse()
	{
		Next = null;
	}
}
