using UnityEngine;

/// <summary>
/// Moves the game world's Camera: pans over time (PanByAmount), is pushed by a drag in a band
/// along the screen edges (PushFor), eases to a follow target (Follow, until StopFollowing), stays
/// inside the world, and each frame hands its movement to the scroll ball, which spins with it.
/// The edge band and its margin are fractions of the viewport.
/// </summary>
public class GameCamera : SingleMasterBehaviour<GameCamera>
{
	public Camera Camera;

	/// <summary>
	/// Width of the push band along each screen edge, as a fraction of the viewport.
	/// </summary>
	public float AutoPanArea = 0.1f;
	/// <summary>
	/// Added to the band by IsWithinAutoPanAreaWithMargin.
	/// </summary>
	public float AutoPanMargin = 0.05f;
	/// <summary>
	/// World units per second of a push at the very edge; it falls to zero at the band's inner side.
	/// </summary>
	public float PushSpeed = 10f;
	public float FollowSpeed = 5f;

	Vector2 panLeft;
	float panTimeLeft;
	bool following;
	Vector2 followTarget;
	bool pushed;
	Vector3 lastPosition;

	public float ZoomLevel
	{
		get { return Camera.orthographicSize / Jellies.GuiManager.Camera.orthographicSize; }
	}

	/// <summary>
	/// The game world point under the same screen point as the GUI camera's world point.
	/// </summary>
	public Vector2 PositionFromGuiCamera(Vector2 position)
	{
		return Camera.ScreenToWorldPoint(Jellies.GuiManager.Camera.WorldToScreenPoint(position));
	}

	/// <summary>
	/// The GUI camera's world point under the same screen point as the game world point.
	/// </summary>
	public Vector2 PositionToGuiCamera(Vector2 position)
	{
		return Jellies.GuiManager.Camera.ScreenToWorldPoint(Camera.WorldToScreenPoint(position));
	}

	public Vector2 ScreenCordAsWorld(Vector2 position)
	{
		return Camera.ScreenToWorldPoint(position);
	}

	/// <summary>
	/// Moves the camera by amount, spread over time seconds; what is still left of earlier calls
	/// is added and spread over the new time.
	/// </summary>
	public void PanByAmount(Vector2 amount, float time)
	{
		panLeft += amount;
		panTimeLeft = time;
	}

	/// <summary>
	/// The game world position is in the push band grown by AutoPanMargin.
	/// </summary>
	public bool IsWithinAutoPanAreaWithMargin(Vector2 position)
	{
		return PushDirection(position, AutoPanArea + AutoPanMargin).sqrMagnitude > 0f;
	}

	/// <summary>
	/// A drag at this game world position inside the edge band pushes the camera towards that
	/// edge, the harder the nearer the edge.
	/// </summary>
	public void PushFor(Vector2 position)
	{
		Vector2 direction = PushDirection(position, AutoPanArea);
		if (direction.sqrMagnitude > 0f)
		{
			pushed = true;
			MoveTo(Camera.transform.position + (Vector3)(direction * PushSpeed * Time.deltaTime));
		}
	}

	/// <summary>
	/// Called by Jellies.SwitchRealm: the camera eases to centre on position.
	/// </summary>
	public void Follow(Vector2 position)
	{
		following = true;
		followTarget = position;
	}

	public void StopFollowing()
	{
		following = false;
	}

	public override void Setup()
	{
		lastPosition = Camera.transform.position;
	}

	public override void Tick()
	{
		Vector3 position = Camera.transform.position;
		if (following)
			position = Vector3.Lerp(position, new Vector3(followTarget.x, followTarget.y, position.z), Time.deltaTime * FollowSpeed);
		if (panLeft.sqrMagnitude > 0f)
		{
			Vector2 step = panTimeLeft > Time.deltaTime ? panLeft * (Time.deltaTime / panTimeLeft) : panLeft;
			panLeft -= step;
			panTimeLeft -= Time.deltaTime;
			position += (Vector3)step;
		}
		MoveTo(position);

		// The ball is steered by the world only while a drag pushed the camera since the last Tick.
		GuiScrollBall ball = Jellies.GuiManager.Toolbar.ScrollBall;
		ball.WorldInputSteered = pushed;
		ball.UpdateRotationSpeedWithWorldDiff(Camera.transform.position - lastPosition);
		lastPosition = Camera.transform.position;
		pushed = false;
	}

	/// <summary>
	/// Per axis: -1 at the low edge to 0 at the band's inner side, 0 to 1 towards the high edge.
	/// </summary>
	Vector2 PushDirection(Vector2 position, float band)
	{
		Vector3 viewport = Camera.WorldToViewportPoint(position);
		return new Vector2(BandDepth(viewport.x, band), BandDepth(viewport.y, band));
	}

	static float BandDepth(float v, float band)
	{
		if (v < band)
			return -Mathf.Min(1f, (band - v) / band);
		if (v > 1f - band)
			return Mathf.Min(1f, (v - 1f + band) / band);
		return 0f;
	}

	/// <summary>
	/// Places the camera at position, its view kept inside the world (centred on an axis where
	/// the view is larger than the world).
	/// </summary>
	void MoveTo(Vector3 position)
	{
		Rect world = Jellies.CurrentWorld.Bounds;
		float halfHeight = Camera.orthographicSize;
		float halfWidth = halfHeight * Camera.aspect;
		position.x = Keep(position.x, world.xMin + halfWidth, world.xMax - halfWidth);
		position.y = Keep(position.y, world.yMin + halfHeight, world.yMax - halfHeight);
		Camera.transform.position = position;
	}

	static float Keep(float v, float min, float max)
	{
		return min > max ? (min + max) / 2f : Mathf.Clamp(v, min, max);
	}
}
