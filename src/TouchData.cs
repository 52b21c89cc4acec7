using UnityEngine;

/// <summary>
/// One finger on the screen, tracked by the TouchInputSystem from Began to Ended or Canceled.
/// Positions are screen pixels.
/// </summary>
public class TouchData
{
	/// <summary>
	/// Pixels a touch may go from its start and still be a tap rather than a pan.
	/// </summary>
	public const float MoveThreshold = 10f;

	public int FingerId;
	public Vector2 StartPosition;
	/// <summary>
	/// The position at the end of the previous frame.
	/// </summary>
	public Vector2 PreviousPosition;
	public TouchPhase Phase;
	/// <summary>
	/// Set once the touch has gone beyond MoveThreshold from its start; it stays set.
	/// </summary>
	public bool Moved;

	public Vector2 Position { get; set; }

	public TouchData(int fingerId, Vector2 position)
	{
		FingerId = fingerId;
		StartPosition = PreviousPosition = position;
		Position = position;
		Phase = TouchPhase.Began;
	}

	public bool Ended
	{
		get { return Phase == TouchPhase.Ended || Phase == TouchPhase.Canceled; }
	}

	/// <summary>
	/// Takes this frame's state of the finger from the engine's touch.
	/// </summary>
	public void Set(Touch touch)
	{
		Position = touch.position;
		Phase = touch.phase;
		if ((Position - StartPosition).magnitude > MoveThreshold)
			Moved = true;
	}

	/// <summary>
	/// A copy standing at the start position, for a gesture's conversion function.
	/// </summary>
	public TouchData AtStart()
	{
		return new TouchData(FingerId, StartPosition);
	}

	/// <summary>
	/// The touch's world point through the camera lies within the sphere (edge included).
	/// </summary>
	public bool HitTest(Sphere sphere, Camera camera)
	{
		Vector2 world = camera.ScreenToWorldPoint(Position);
		return (world - sphere.Center).magnitude <= sphere.Radius;
	}
}
