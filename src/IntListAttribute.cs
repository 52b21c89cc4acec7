using System;

/// <summary>
/// Offers an int field a fixed list of named values (an inspector drop-down in Unity).
/// </summary>
public sealed class IntListAttribute : Attribute
{
	public string[] Names;
	public int[] Values;

	public IntListAttribute(string[] names, int[] values)
	{
		Names = names;
		Values = values;
	}
}
