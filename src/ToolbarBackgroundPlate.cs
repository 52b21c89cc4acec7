/// <summary>
/// The plate behind the scroll ball, scaled by the toolbar to the gap between its items and slid by
/// its HideLerp.
/// </summary>
public class ToolbarBackgroundPlate : MasterBehaviour
{
	public HideLerp HideLerp;

	public override void Init()
	{
		InitSubComponent(ref HideLerp);
	}
}
