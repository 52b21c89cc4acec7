/// <summary>
/// Its Init only creates the GuiPositioner sub-component.
/// </summary>
public class Positioner : MasterBehaviour
{
	public GuiPositioner positioner;

	public override void Init ()
	{
		InitSubComponent (out positioner);
	}
}
