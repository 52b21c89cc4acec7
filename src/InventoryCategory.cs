/// <summary>
/// The inventory's tabs: plain blocks, patterned blocks (several jelly types in one block), objects.
/// </summary>
public enum InventoryCategory
{
	Blocks,
	PatternedBlocks,
	Objects,
}
