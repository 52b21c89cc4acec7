public class Settings
{
	/// <summary>
	/// Cells of one section (a realm's whole jelly matrix).
	/// </summary>
	public Vector2i SectionSize = new Vector2i(64, 64);
}
