using System;
using System.Collections.Generic;

/// <summary>
/// Registers itself with TouchInputSystem.Instance, which offers it new touches by priority. A
/// touch it gets goes to the oldest gesture waiting on it (a PanGesture made on it that has no
/// touch yet); when none waits, the touch waits, while it is down, for the next gesture made.
/// The constructor's bool: no caller shows a meaning (GuiScrollBall passes true), so it has none.
/// </summary>
public class TouchReceiver
{
	public TouchPriority Priority;

	Func<TouchData, bool> hitTest;
	List<PanGesture> waitingGestures = new List<PanGesture>();
	List<TouchData> waitingTouches = new List<TouchData>();

	public TouchReceiver(TouchPriority priority, Func<TouchData, bool> hitTest, bool b)
	{
		Priority = priority;
		this.hitTest = hitTest;
		TouchInputSystem.Instance.AddReceiver(this);
	}

	public bool HitTest(TouchData touch)
	{
		return hitTest(touch);
	}

	public void TakeTouch(TouchData touch)
	{
		waitingTouches.Add(touch);
		HandOut();
	}

	public void AddWaiting(PanGesture gesture)
	{
		waitingGestures.Add(gesture);
		HandOut();
	}

	public void RemoveWaiting(PanGesture gesture)
	{
		waitingGestures.Remove(gesture);
	}

	void HandOut()
	{
		waitingTouches.RemoveAll(t => t.Ended);
		while (waitingGestures.Count > 0 && waitingTouches.Count > 0)
		{
			waitingGestures[0].SetTouch(waitingTouches[0]);
			waitingGestures.RemoveAt(0);
			waitingTouches.RemoveAt(0);
		}
	}
}
