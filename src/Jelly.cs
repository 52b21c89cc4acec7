/// <summary>
/// One cell's data packed in a long: bits 0-7 the connection, bits 8-39 the CompoundType's int.
/// The connection has one bit per neighbour holding the same compound type, clockwise from up:
/// bit 0 up (0,1), 1 up-right, 2 right, 3 down-right, 4 down, 5 down-left, 6 left, 7 up-left
/// (-1,1); 255 = all eight. An empty cell is 0.
/// </summary>
public class Jelly
{
	public const int UpBit = 1;
	public static readonly int[] NeighbourX = { 0, 1, 1, 1, 0, -1, -1, -1 };
	public static readonly int[] NeighbourY = { 1, 1, 0, -1, -1, -1, 0, 1 };

	public readonly long Data;

	public Jelly(long data)
	{
		Data = data;
	}

	public CompoundType CompoundType { get { return CompoundTypeFromInt64(Data); } }

	public static long DataFromConnectionAndType(int connection, CompoundType type)
	{
		return (connection & 0xFF) | (long)(uint)type.Value << 8;
	}

	public static int ConnectionFromInt64(long data)
	{
		return (int)(data & 0xFF);
	}

	public static CompoundType CompoundTypeFromInt64(long data)
	{
		return (CompoundType)(int)(data >> 8);
	}

	/// <summary>
	/// The render type of the first filled slot (MULTI, 0, when none is filled).
	/// </summary>
	public static JellyRenderType GetFirstRenderType(CompoundType type)
	{
		for (int i = 0; i < 4; i++)
		{
			if (type[i] != JellyType.Empty)
				return (JellyRenderType)type[i];
		}
		return JellyRenderType.MULTI;
	}

	/// <summary>
	/// Grass (first filled slot) grows its decoration while nothing of its type is above it;
	/// other types grow none.
	/// </summary>
	public static TopgrowthBlueprint GetValidTopGrowth(int connection, CompoundType type)
	{
		if ((connection & UpBit) != 0 || GetFirstRenderType(type) != JellyRenderType.GRASS)
			return null;
		return Jellies.Meshes.JellyMeshLib.GrassTopgrowth;
	}
}
