using UnityEngine;

/// <summary>
/// A behaviour started and ticked by the root (see Root): Init, then Setup, then LateSetup once,
/// then Tick every frame. Each sub-component's Setup runs right after its master's Setup, its Tick
/// right after its master's Tick.
/// </summary>
public class MasterBehaviour : SubComponentHost
{
	public virtual void Init() { }
	public virtual void Setup() { }
	public virtual void LateSetup() { }
	public virtual void Tick() { }

	/// <summary>
	/// Keeps a component already assigned, else finds it on this object or its children.
	/// </summary>
	protected void InitSubComponent<T>(ref T component)
	{
		if ((component as Object) == null)
			component = GetComponentInChildren<T>(true);
		component = Attach(component);
	}
}
