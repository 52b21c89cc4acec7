using UnityEngine;

/// <summary>
/// A decoration drawn on top of a cell (see Jelly.GetValidTopGrowth).
/// </summary>
public class TopgrowthBlueprint
{
	public Mesh mesh;
}
