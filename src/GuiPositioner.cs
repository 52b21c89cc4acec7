/// <summary>
/// The sub-component a Positioner takes its place from; no member of it is called.
/// </summary>
public class GuiPositioner : SubComponent
{
}
