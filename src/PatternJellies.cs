using System.Collections.Generic;

/// <summary>
/// The patterned blocks: compound types with more than one jelly type.
/// </summary>
public class PatternJellies
{
	public List<CompoundType> Patterns = new List<CompoundType> {
		new CompoundType(JellyType.Red, JellyType.Yellow, JellyType.Empty, JellyType.Empty),
		new CompoundType(JellyType.Green, JellyType.Blue, JellyType.Empty, JellyType.Empty),
		new CompoundType(JellyType.Red, JellyType.Green, JellyType.Blue, JellyType.Yellow),
	};

	/// <summary>
	/// A copy of the patterns.
	/// </summary>
	public List<CompoundType> AllValuesAsList()
	{
		return new List<CompoundType>(Patterns);
	}
}
