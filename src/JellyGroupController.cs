using System;
using UnityEngine;

/// <summary>
/// A group of jellies dragged from the inventory. Its position is its lower-left corner in GUI
/// camera space while in the GUI and in game-world space while over the world (InGameCamera).
/// While a pan is set it follows the pan's game position plus the pan offset; when the pan ends
/// it calls onRelease with the game position of its lower-left cell's centre.
/// </summary>
public class JellyGroupController : IColliderOwner
{
	readonly JellyController jelly;
	readonly Action<JellyGroupController, Vector3> onRelease;
	readonly PrimitiveCollider collider;
	PanTapGesture pan;
	Vector2 panOffset;
	float guiZ;
	float scale = 1f;
	bool inGameCamera;
	bool active = true;
	bool deinited;
	GameObject eye;

	/// <summary>
	/// One group of the given jelly. inGui: it starts in the GUI (else over the world).
	/// </summary>
	public JellyGroupController(JellyController jelly, Action<JellyGroupController, Vector3> onRelease, bool inGui, float guiZ)
	{
		this.jelly = jelly;
		this.onRelease = onRelease;
		this.guiZ = guiZ;
		inGameCamera = !inGui;
		Matrix = new JellyMatrix(new Vector2i(1, 1));
		Matrix[0] = jelly.Data;
		View = new JellyGroupView(Matrix);
		collider = new PrimitiveCollider(this, jelly.Position, new Rect(Vector2.zero, Vector2.one), (CollisionLayer)0, (CollisionLayer)0, CollisionDirection.None);
	}

	/// <summary>
	/// The group's jellies, its lower-left cell at 0,0.
	/// </summary>
	public JellyMatrix Matrix { get; private set; }

	public JellyGroupView View { get; private set; }

	public ICollider Collider { get { return collider; } }

	public Vector2 Position { get { return collider.Position; } }

	/// <summary>
	/// The finger is off the GUI (read while a pan is set; back in the GUI once the pan is cleared).
	/// </summary>
	public bool InGameCamera { get { return inGameCamera; } }

	/// <summary>
	/// The drawing scale in the GUI.
	/// </summary>
	public float Scale { set { scale = value; } }

	public PanTapGesture Pan
	{
		set
		{
			pan = value;
			if (value == null)
				inGameCamera = false;
		}
	}

	public void SetPanOffset(Vector3 offset)
	{
		panOffset = offset;
	}

	public void SetPositionImmediate(Vector2 position)
	{
		collider.Position = position;
	}

	public void SetGuiZ(float z)
	{
		guiZ = z;
	}

	public void SetActive(bool active)
	{
		this.active = active;
		if (eye != null)
			eye.SetActive(active);
	}

	public bool IsMoving()
	{
		return pan != null;
	}

	/// <summary>
	/// Adds one eye: a placeholder quad kept at the group's centre.
	/// </summary>
	public void AddSingleEye()
	{
		eye = Scenes.Quad("Eye", null, Vector3.zero, Vector2.one);
		eye.SetActive(active);
		PlaceEye();
	}

	/// <summary>
	/// Follows the pan (or reports its end), then draws the group if active.
	/// </summary>
	public void Tick()
	{
		if (deinited)
			return;
		if (pan != null)
		{
			if (pan.PullReleased() || pan.PullCancel())
			{
				PanTapGesture released = pan;
				pan = null;
				released.Release();
				// Half a cell on, so that the cell holding it is the one the corner covers most.
				onRelease(this, GamePosition + new Vector2(0.5f, 0.5f));
				return;
			}
			GuiManager gui = Jellies.GuiManager;
			inGameCamera = !gui.IsPositionInGui(gui.ScreenToGui(pan.PullRawPanPositions()));
			// The pan offset is in GUI units: in the GUI the grab point stays under the finger, over
			// the world a GUI unit counts as a cell (the group's GUI size at scale 1).
			Vector2 game = pan.PullPanPositions();
			collider.Position = (inGameCamera ? game : GameCamera.Instance.PositionToGuiCamera(game)) + panOffset;
		}
		if (active)
		{
			View.Render(Position, Z, inGameCamera ? 1f : scale, Layer);
			PlaceEye();
		}
	}

	/// <summary>
	/// Used up: stops following, gives its jelly controller and mesh batches back, destroys the eye.
	/// Later calls do nothing.
	/// </summary>
	public void Deinit()
	{
		if (deinited)
			return;
		deinited = true;
		pan = null;
		View.Deinit();
		Jellies.ObjectPool.ReleaseJellyController(jelly);
		if (eye != null)
			UnityEngine.Object.Destroy(eye);
		eye = null;
	}

	public void ColliderMovedToPosition(Vector2 newPosition)
	{
		PlaceEye();
	}

	/// <summary>
	/// The group is in no collision system, so nothing collides with it.
	/// </summary>
	public void OnCollide(IColliderOwner owner, Vector2 direction)
	{
	}

	Vector2 GamePosition
	{
		get { return inGameCamera ? Position : GameCamera.Instance.PositionFromGuiCamera(Position); }
	}

	/// <summary>
	/// In front of the jellies while over the world, at the GUI depth in the GUI.
	/// </summary>
	float Z { get { return inGameCamera ? JObjectView.MovingZ : guiZ; } }

	int Layer { get { return LayerMask.NameToLayer(inGameCamera ? "Default" : "UI"); } }

	void PlaceEye()
	{
		if (eye == null)
			return;
		eye.transform.position = Vec3.New(Position + collider.LocalBounds.size / 2f, Z - 0.1f);
		eye.transform.localScale = Vector3.one * (0.4f * (inGameCamera ? 1f : scale));
		eye.layer = Layer;
	}
}
