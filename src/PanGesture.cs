using System;
using UnityEngine;

/// <summary>
/// Waits on its receiver for a new touch, then reads it. PullPressed: true once when it got the
/// touch; PullIsPanning: the touch is held and has moved beyond TouchData.MoveThreshold;
/// PullReleased: true once when the touch ended; PullCancel: true once when it was cancelled;
/// Release: gives the touch up (every Pull* flag is false after it). Raw positions are screen
/// pixels, the others go through the function given. The third constructor argument: no caller
/// shows a meaning (GuiScrollBall passes null), so it has none.
/// </summary>
public class PanGesture
{
	protected TouchData touch;

	TouchReceiver receiver;
	Func<TouchData, Vector2> toWorld;
	bool givenUp;
	bool pressedPulled;
	bool releasedPulled;
	bool cancelPulled;

	public PanGesture(TouchReceiver receiver, Func<TouchData, Vector2> toWorld, object third)
	{
		this.receiver = receiver;
		this.toWorld = toWorld;
		receiver.AddWaiting(this);
	}

	public void SetTouch(TouchData touch)
	{
		this.touch = touch;
	}

	/// <summary>
	/// It has a touch and has not given it up.
	/// </summary>
	protected bool Holds
	{
		get { return touch != null && !givenUp; }
	}

	public bool PullPressed()
	{
		if (!Holds || pressedPulled)
			return false;
		return pressedPulled = true;
	}

	public bool PullIsPanning()
	{
		return Holds && !touch.Ended && touch.Moved;
	}

	public bool PullReleased()
	{
		if (!Holds || releasedPulled || touch.Phase != TouchPhase.Ended)
			return false;
		return releasedPulled = true;
	}

	public bool PullCancel()
	{
		if (!Holds || cancelPulled || touch.Phase != TouchPhase.Canceled)
			return false;
		return cancelPulled = true;
	}

	public void Release()
	{
		givenUp = true;
		receiver.RemoveWaiting(this);
	}

	public Vector2 PullRawPanPositions()
	{
		return touch.Position;
	}

	public Vector2 PullRawPreviousPanPosition()
	{
		return touch.PreviousPosition;
	}

	public Vector2 PullRawPanStartPositions()
	{
		return touch.StartPosition;
	}

	public Vector2 PullPanPositions()
	{
		return toWorld(touch);
	}

	public Vector2 PullPanStartPositions()
	{
		return toWorld(touch.AtStart());
	}
}
