using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts and ticks the masters. Starting a batch runs Init on all, then Setup on all (each
/// master's sub-components' Setup right after its own Setup), then LateSetup on all, in the order
/// FindObjectsOfType gives (creation order). Masters on inactive objects are started and ticked
/// too. Destroyed masters leave the ticked set.
/// </summary>
public static class Root
{
	static readonly List<MasterBehaviour> masters = new List<MasterBehaviour>();
	static readonly HashSet<MasterBehaviour> started = new HashSet<MasterBehaviour>(ReferenceEqualityComparer.Instance);
	static int tickedFrame = -1;
	static Object tickedBy;

	/// <summary>
	/// Instantiates the original, starts the copy's masters and adds them to the ticked set.
	/// </summary>
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
	{
		T copy = Object.Instantiate(original, position, rotation);
		GameObject go = copy as GameObject ?? (copy as Component).gameObject;
		StartMasters(go.GetComponentsInChildren<MasterBehaviour>(true));
		return copy;
	}

	/// <summary>
	/// Starts every master of the loaded scenes not started yet.
	/// </summary>
	public static void StartNewMasters()
	{
		StartMasters(Object.FindObjectsOfType<MasterBehaviour>(true));
	}

	static void StartMasters(MasterBehaviour[] found)
	{
		List<MasterBehaviour> batch = new List<MasterBehaviour>();
		foreach (MasterBehaviour m in found)
		{
			if (started.Add(m))
			{
				batch.Add(m);
				masters.Add(m);
			}
		}
		foreach (MasterBehaviour m in batch)
		{
			m.subComponents = new List<SubComponent>();
			m.Init();
		}
		foreach (MasterBehaviour m in batch)
		{
			m.Setup();
			foreach (SubComponent sub in m.subComponents)
				sub.Setup();
		}
		foreach (MasterBehaviour m in batch)
			m.LateSetup();
	}

	/// <summary>
	/// Called by each root's Update: the first root to call in a frame starts the new masters and
	/// ticks every started master, each followed by its sub-components; another root in the same
	/// frame does nothing.
	/// </summary>
	public static void TickFrame(MasterBehaviour root)
	{
		if (tickedFrame == Time.frameCount && tickedBy != null && tickedBy != root)
			return;
		tickedFrame = Time.frameCount;
		tickedBy = root;
		StartNewMasters();
		masters.RemoveAll(m => m == null);
		started.RemoveWhere(m => m == null);
		foreach (MasterBehaviour m in masters.ToArray())
		{
			if (m == null)
				continue;
			m.Tick();
			foreach (SubComponent sub in m.subComponents)
			{
				if (sub != null)
					sub.Tick();
			}
		}
	}
}
