using System;
using UnityEngine;

/// <summary>
/// A pan that also tells a tap: PullTap is true once when the touch ended without ever going
/// beyond TouchData.MoveThreshold from its start.
/// </summary>
public class PanTapGesture : PanGesture
{
	bool tapPulled;

	public PanTapGesture(TouchReceiver receiver, Func<TouchData, Vector2> toWorld, object third) : base(receiver, toWorld, third)
	{
	}

	public bool PullTap()
	{
		if (!Holds || tapPulled || touch.Phase != TouchPhase.Ended || touch.Moved)
			return false;
		return tapPulled = true;
	}
}
