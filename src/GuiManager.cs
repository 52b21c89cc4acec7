using UnityEngine;

/// <summary>
/// The GUI of scene Game: its camera, the toolbar and the toolbar's drawing item. Positions in the
/// GUI are world points of the GUI camera.
/// </summary>
public class GuiManager : MasterBehaviour
{
	public Camera Camera;
	public DrawItem DrawItem;
	public GuiToolbar Toolbar;

	/// <summary>
	/// The GUI camera point lies on the toolbar, its items or the inventory.
	/// </summary>
	public bool IsPositionInGui(Vector3 position)
	{
		return Toolbar.HitTest(position);
	}

	/// <summary>
	/// The GUI camera's world point under a screen point.
	/// </summary>
	public Vector2 ScreenToGui(Vector2 screenPosition)
	{
		return Camera.ScreenToWorldPoint(screenPosition);
	}
}
