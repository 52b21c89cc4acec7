using UnityEngine;

/// <summary>
/// A part of a MasterBehaviour found by its InitSubComponent. Setup runs right after the
/// master's Setup, Tick right after the master's Tick.
/// </summary>
public class SubComponent : MonoBehaviour
{
	public MasterBehaviour master;

	public virtual void Setup() { }
	public virtual void Tick() { }
}
