using UnityEngine;

/// <summary>
/// Taps on an object of the GUI: a GUI-priority receiver over the object's renderers (while it is
/// active) with one tap gesture at a time, a fresh one after each touch ends.
/// </summary>
public class GuiTap
{
	TouchReceiver receiver;
	PanTapGesture gesture;

	public GuiTap(GameObject target)
	{
		receiver = new TouchReceiver(TouchPriority.GUI, touch => target.activeInHierarchy && RecursiveAdditions.TotalBounds(target).RectFromBounds().HitTest(Jellies.GuiManager.ScreenToGui(touch.Position)), true);
		gesture = new PanTapGesture(receiver, touch => touch.Position, null);
	}

	/// <summary>
	/// True once for each touch that ended as a tap.
	/// </summary>
	public bool PullTap()
	{
		bool tapped = gesture.PullTap();
		if (gesture.PullReleased() || gesture.PullCancel()) {
			gesture = new PanTapGesture(receiver, touch => touch.Position, null);
		}
		return tapped;
	}
}
