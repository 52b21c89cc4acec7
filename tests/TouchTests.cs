/*
 * Tests how touches reach receivers. StartLoader resets the player loop, creates a Loader object
 * with TouchInputSystem and runs one frame. Touch then sets a single touch at height 50 and runs
 * the next frame, after which each PanGesture's Pull methods report what happened.
 */
using UnityEngine;
using Xunit;

public class TouchTests
{
	static void StartLoader()
	{
		PlayerLoop.Reset();
		new GameObject("Loader", typeof(Loader), typeof(TouchInputSystem), typeof(SimplyAudio));
		PlayerLoop.RunFrame();
	}

	static void Touch(int finger, float x, TouchPhase phase)
	{
		Input.SetTouches(new Touch { fingerId = finger, position = new Vector2(x, 50f), phase = phase });
		PlayerLoop.RunFrame();
	}

	static PanGesture Pan(TouchReceiver receiver)
	{
		// Each pan tracks the touch position directly.
		return new PanGesture(receiver, t => t.Position, null);
	}

	[Fact]
	public void NewTouchGoesToHighestPriorityReceiverThatAccepts()
	{
		StartLoader();
		PanGesture earlierWorld = Pan(new TouchReceiver(TouchPriority.World, t => true, true));
		// The GUI receiver accepts touches only left of x 100.
		PanGesture gui = Pan(new TouchReceiver(TouchPriority.GUI, t => t.Position.x < 100f, true));
		PanGesture laterWorld = Pan(new TouchReceiver(TouchPriority.World, t => true, true));

		Touch(0, 50f, TouchPhase.Began);
		Assert.True(gui.PullPressed());
		Assert.False(earlierWorld.PullPressed() || laterWorld.PullPressed());

		// The GUI refuses: of the equal world receivers the latest registered gets it.
		Touch(1, 500f, TouchPhase.Began);
		Assert.True(laterWorld.PullPressed());
		Assert.False(earlierWorld.PullPressed());
	}

	[Fact]
	public void PanPressedAndReleasedAreReadOnce()
	{
		StartLoader();
		PanGesture pan = Pan(new TouchReceiver(TouchPriority.GUI, t => true, true));

		Touch(0, 50f, TouchPhase.Began);
		Assert.True(pan.PullPressed());
		// Reading the pressed flag clears it, so a second read on the same frame is false.
		Assert.False(pan.PullPressed());

		Touch(0, 80f, TouchPhase.Moved);
		Assert.True(pan.PullIsPanning());

		Touch(0, 80f, TouchPhase.Ended);
		Assert.True(pan.PullReleased());
		Assert.False(pan.PullReleased());
		// Once the touch ends the pan no longer reports panning.
		Assert.False(pan.PullIsPanning());
	}
}
