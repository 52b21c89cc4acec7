using UnityEngine;

/// <summary>
/// The data of one object type: its prefab view, size in grid cells and how characters collide
/// with it (see JObject.Blueprint).
/// </summary>
public class JObjectBlueprint
{
	/// <summary>
	/// None leaves the layer to the edges: any jump edge makes a jelly-behaviour object, else a
	/// plain object.
	/// </summary>
	public enum CollisionBehaviour
	{
		None,
		Blocking,
		Collectible,
		Climbable,
	}

	public enum EdgeBehaviour
	{
		NoJump,
		Jump,
	}

	public JObjectView Prefab;
	public string Name;
	public Vector2 Size;
	public CollisionBehaviour ColliderBehaviour;
	public EdgeBehaviour TopBehaviour;
	public EdgeBehaviour BottomBehaviour;
	public EdgeBehaviour LeftBehaviour;
	public EdgeBehaviour RightBehaviour;
	public JObjectType Type;
	public InventoryCategory InventoryCategory;
	/// <summary>Drawn behind the jellies (z 2) instead of in front.</summary>
	public bool BackgroundObject;
}
