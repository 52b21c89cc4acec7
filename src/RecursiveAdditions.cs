using UnityEngine;

public delegate void RecursiveGameObjectDelegate(GameObject obj);

public static class RecursiveAdditions
{
	/// <summary>
	/// The renderers' bounds of the object and its children encapsulated (inactive children only
	/// with includeInactive); with no renderer, empty bounds at the object's position.
	/// </summary>
	public static Bounds TotalBounds(GameObject gameObject, bool includeInactive = false)
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(includeInactive);
		if (renderers.Length == 0)
			return new Bounds(gameObject.transform.position, Vector3.zero);
		Bounds bounds = renderers[0].bounds;
		foreach (Renderer r in renderers)
			bounds.Encapsulate(r.bounds);
		return bounds;
	}

	/// <summary>
	/// Calls action on the object, then on each child, depth first.
	/// </summary>
	public static void PerformActionRecursively(GameObject gameObject, RecursiveGameObjectDelegate action)
	{
		action(gameObject);
		Transform t = gameObject.transform;
		for (int i = 0; i < t.childCount; i++)
			PerformActionRecursively(t.GetChild(i).gameObject, action);
	}
}
