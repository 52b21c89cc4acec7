using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of MasterBehaviour holding its sub-components. It carries the out form of
/// InitSubComponent, because C# refuses ref and out overloads in one class (CS0663); the ref form
/// is on MasterBehaviour.
/// </summary>
public class SubComponentHost : MonoBehaviour
{
	/// <summary>
	/// Sub-components found by InitSubComponent; Root sets it up anew before Init, so a copy never
	/// shares its original's list.
	/// </summary>
	[NonSerialized]
	internal List<SubComponent> subComponents = new List<SubComponent>();

	/// <summary>
	/// Always finds the component on this object or its children (inactive ones too).
	/// </summary>
	protected void InitSubComponent<T>(out T component)
	{
		component = Attach(GetComponentInChildren<T>(true));
	}

	/// <summary>
	/// Makes this the component's master and remembers it for Setup and Tick.
	/// </summary>
	protected T Attach<T>(T component)
	{
		if (component is SubComponent sub)
		{
			sub.master = (MasterBehaviour)this;
			if (!subComponents.Contains(sub))
				subComponents.Add(sub);
		}
		return component;
	}
}
