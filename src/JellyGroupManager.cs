using System.Collections.Generic;

/// <summary>
/// Keeps the dragged jelly groups and ticks them each frame (Jellies.Tick).
/// </summary>
public class JellyGroupManager
{
	readonly List<JellyGroupController> groups = new List<JellyGroupController>();

	public void AddJellyGroup(JellyGroupController controller)
	{
		groups.Add(controller);
	}

	public void RemoveJellyGroup(JellyGroupController controller)
	{
		groups.Remove(controller);
	}

	/// <summary>
	/// Ticks a copy of the list: a group's release callback adds and removes groups.
	/// </summary>
	public void Tick()
	{
		foreach (JellyGroupController group in groups.ToArray())
			group.Tick();
	}
}
