/// <summary>
/// Four JellyType slots packed in one int, one byte each (slot 0 in the lowest byte).
/// (CompoundType)(-1) has 0xFF in every slot and is no real type: JellyMatrixMesh uses it as a
/// "none yet" marker.
/// </summary>
public struct CompoundType
{
	public readonly int Value;

	public CompoundType(JellyType a, JellyType b, JellyType c, JellyType d)
	{
		Value = (int)a | (int)b << 8 | (int)c << 16 | (int)d << 24;
	}

	CompoundType(int value)
	{
		Value = value;
	}

	/// <summary>
	/// Every slot Empty.
	/// </summary>
	public static CompoundType None { get { return default(CompoundType); } }

	public JellyType this[int slot] { get { return (JellyType)((Value >> (slot * 8)) & 0xFF); } }

	/// <summary>
	/// Slots that are not Empty.
	/// </summary>
	public int FilledCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < 4; i++)
			{
				if (this[i] != JellyType.Empty)
					count++;
			}
			return count;
		}
	}

	/// <summary>
	/// MULTI when more than one slot is filled, else the render type of the filled slot.
	/// </summary>
	public JellyRenderType GetRenderType()
	{
		return FilledCount > 1 ? JellyRenderType.MULTI : Jelly.GetFirstRenderType(this);
	}

	public static bool operator ==(CompoundType a, CompoundType b) { return a.Value == b.Value; }
	public static bool operator !=(CompoundType a, CompoundType b) { return a.Value != b.Value; }
	public override bool Equals(object obj) { return obj is CompoundType && ((CompoundType)obj).Value == Value; }
	public override int GetHashCode() { return Value; }

	public static explicit operator CompoundType(int value) { return new CompoundType(value); }
}
