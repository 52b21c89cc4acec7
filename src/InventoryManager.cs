using System.Collections.Generic;

/// <summary>
/// The starting inventory as plain data: every block type but Empty and HouseBase (the base of the
/// houses, which the player does not place), every object type but None, and the patterned blocks.
/// </summary>
public class InventoryManager
{
	public List<JellyType> JellyTypes = new List<JellyType> { JellyType.Red, JellyType.Green, JellyType.Blue, JellyType.Yellow, JellyType.Purple, JellyType.Grass, JellyType.Stone };
	public List<JObjectType> JObjectTypes = new List<JObjectType> { JObjectType.MovingObject, JObjectType.Bed, JObjectType.Bomb, JObjectType.Clock, JObjectType.CoffeePot, JObjectType.Door };
	public PatternJellies PatternJellies = new PatternJellies();
}
