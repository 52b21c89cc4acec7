using System.Collections.Generic;

/// <summary>
/// The mesh holders of one connection index; makes a new placeholder quad when none is free.
/// </summary>
public class MeshHolderPool
{
	readonly Stack<JellyMeshHolder> free = new Stack<JellyMeshHolder>();

	public JellyMeshHolder Pop()
	{
		return free.Count > 0 ? free.Pop() : new JellyMeshHolder(this, JellyMeshLib.Quad(0f, 0f, 1f, 1f));
	}

	public void Return(JellyMeshHolder holder)
	{
		free.Push(holder);
	}
}
