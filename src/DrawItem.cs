using UnityEngine;

/// <summary>
/// The toolbar's drawing item: the jelly type it draws (set from the inventory's pick) is its
/// compound type. LastDrawDirection is the direction of the last drawn stroke, which the jelly
/// mesh's directed appear animation follows; nothing in this program draws strokes, so it keeps
/// the value last set (zero at the start).
/// </summary>
public class DrawItem : GuiItem
{
	public CompoundType DrawCompoundType;
	public Vector2 LastDrawDirection;

	public override CompoundType GetCompoundType()
	{
		return DrawCompoundType;
	}
}
