/// <summary>
/// Order in which receivers are offered a new touch: the higher value first, so the GUI is asked
/// before the world.
/// </summary>
public enum TouchPriority
{
	World = 0,
	GUI = 1,
}
