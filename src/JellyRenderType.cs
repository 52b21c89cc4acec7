/// <summary>
/// The material a jelly mesh is drawn with: MULTI for multi-fill jellies (their fill layout is in
/// uv2), else the single fill's type, with the value of its JellyType.
/// </summary>
public enum JellyRenderType
{
	MULTI = 0,
	RED,
	GREEN,
	BLUE,
	YELLOW,
	PURPLE,
	GRASS,
	STONE,
	HOUSEBASE,
}

[System.Flags]
public enum JellyRenderFlags
{
	NONE = 0,
	/// <summary>
	/// Drawn without the jelly edge (fully connected jellies).
	/// </summary>
	NO_EDGE = 1,
}
