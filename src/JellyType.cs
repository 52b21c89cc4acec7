/// <summary>
/// A block type; one slot of a CompoundType. Empty is 0 and each other value equals its
/// JellyRenderType.
/// </summary>
public enum JellyType
{
	Empty = 0,
	Red,
	Green,
	Blue,
	Yellow,
	Purple,
	Grass,
	Stone,
	HouseBase,
}

/// <summary>
/// How JellyMatrixMesh animates the next change of a cell (set through SetAnimationFlag).
/// </summary>
public enum JellyAnimationFlag
{
	NONE,
	REMOVE_AS_PICKED_UP,
	APPEAR_AS_NEW,
	APPEAR_WITH_DIRECTION,
	APPEAR_AS_MOVED,
	APPEAR_AS_REAPPER,
	APPEAR_AS_POPUP,
	APPEAR_AS_MERGE,
	PREPARE_REMOVE,
	PREPARE_REMOVE_CONNECTION,
}
