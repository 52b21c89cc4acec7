using UnityEngine;

public class DevicePerformance
{
	/// <summary>At least two cores and 2 GB of memory.</summary>
	public bool IsAtleastSemiHighEnd()
	{
		return SystemInfo.processorCount >= 2 && SystemInfo.systemMemorySize >= 2048;
	}
}
