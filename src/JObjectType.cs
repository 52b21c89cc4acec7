/// <summary>
/// The kinds of placeable objects. Saved as int (JObjectIO), so the order must not change.
/// </summary>
public enum JObjectType
{
	None,
	MovingObject,
	Bed,
	Bomb,
	Clock,
	CoffeePot,
	Door,
}
