/*
 * Runs single features end to end: scene loading, scroll-ball panning, dragging jelly from the
 * inventory, the bed, the coffee pot, magic, object saving, viewport anchoring, and positioner
 * wiring. Most tests start the game with GameFixture.StartGame, then drive it with touches sent
 * through ObjectTests.Touch and with PlayerLoop frames. The loading, anchor and positioner tests
 * reset PlayerLoop themselves and build only the scene or objects they need. Assertions read state
 * after a fixed number of frames, so the frame counts are part of what is being tested.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One short test for each feature that no area test covers.</summary>
public class FeatureTests
{
	[Fact]
	public void LoadingSwitchesToGameInsideTheHiddenWindowAndKeepsTheLoader()
	{
		// The same start as GameFixture.StartGame, but frames are stepped here by hand so the
		// loading scene can be watched.
		PlayerLoop.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Loading");
		PlayerLoop.RunFrame();
		LoadingAnimation animation = Object.FindObjectsOfType<LoadingAnimation>()[0];
		Material first = animation.GetComponent<Renderer>().material;
		// The renderer's current material must be one of the animation's own materials.
		Assert.Contains(first, animation.Materials);
		// Captured before the loop; it may be null, and the alpha check then skips.
		FadeQuad fade = FadeQuad.Instance;

		bool hiddenBefore = false;
		// Bounded at 600 frames; hiddenBefore is read before each frame, so after the switch it
		// holds the state on the last frame of Loading.
		while (SceneManager.ActiveSceneName == "Loading" && Time.frameCount < 600) {
			hiddenBefore = animation.IsHidden();
			PlayerLoop.RunFrame();
			if (fade != null) {
				Assert.True(fade.quad.material.color.a < 1f);
			}
		}
		Assert.Equal("Game", SceneManager.ActiveSceneName);
		Assert.True(hiddenBefore);
		// Unity's overloaded == makes a destroyed object equal null, so the animation is destroyed
		// while the Loader survives with its touch input system.
		Assert.True(animation == null);
		Assert.NotNull(Loader.Instance.touchInputSystem);
	}

	[Fact]
	public void DraggingTheScrollBallPansTheCameraAndSpinsTheBall()
	{
		GameFixture.StartGame();
		GuiScrollBall ball = Jellies.GuiManager.Toolbar.ScrollBall;
		Camera gui = Jellies.GuiManager.Camera;
		Transform camera = GameCamera.Instance.Camera.transform;
		Vector3 cameraStart = camera.position;
		Vector3 start = ball.transform.position;
		ObjectTests.Touch(gui, start, TouchPhase.Began);
		// Twenty moves of 0.1 each carry the finger 2 units up in GUI world space, each move
		// taking one frame.
		for (int i = 1; i <= 20; i++) {
			ObjectTests.Touch(gui, start + new Vector3(0f, 0.1f * i, 0f), TouchPhase.Moved);
		}
		ObjectTests.Touch(gui, start + new Vector3(0f, 2f, 0f), TouchPhase.Ended);
		// With no arguments the touches are cleared, so the following 20 frames run without a
		// finger and the ball can brake.
		Input.SetTouches();
		PlayerLoop.RunFrames(20);

		Assert.True(camera.position.y > cameraStart.y + 1f);
		Assert.NotEqual(Quaternion.identity.eulerAngles, ball.ballTransform.rotation.eulerAngles);
		Assert.Contains("MoveScrollBall", AudioSource.Played);
		Assert.Contains("BrakeScrollBall", AudioSource.Played);
	}

	[Fact]
	public void JellyDraggedFromTheInventoryLandsAtItsGridCell()
	{
		GameFixture.StartGame();
		Camera gui = Jellies.GuiManager.Camera;
		GuiToolbar toolbar = Jellies.GuiManager.Toolbar;
		ObjectTests.Touch(gui, toolbar.InventoryToggle.transform.position, TouchPhase.Began);
		ObjectTests.Touch(gui, toolbar.InventoryToggle.transform.position, TouchPhase.Ended);
		Input.SetTouches();
		// The 90 frames give the inventory time to open before its items are read.
		PlayerLoop.RunFrames(90);

		InventoryJellyItem item = toolbar.Inventory.GetComponentsInChildren<InventoryJellyItem>()[0];
		Vector3 from = item.transform.position;
		// The finger in the lower-left quarter of cell (10, 8).
		Vector3 to = GameCamera.Instance.PositionToGuiCamera(new Vector2(10.25f, 8.25f));
		ObjectTests.Touch(gui, from, TouchPhase.Began);
		// Ten equal steps from the item to the target; the 10 frames of holding come before the
		// release.
		for (int i = 1; i <= 10; i++) {
			ObjectTests.Touch(gui, Vector3.Lerp(from, to, i / 10f), TouchPhase.Moved);
		}
		PlayerLoop.RunFrames(10);
		ObjectTests.Touch(gui, to, TouchPhase.Ended);
		Input.SetTouches();
		PlayerLoop.RunFrames(30);

		FilledCells filled = FilledCells.Of(Jellies.CurrentWorld.CurrentRealm.Section.Matrix);
		Assert.Single(filled.Cells);
		// The floor of (10.25, 8.25) gives cell (10, 8), the only filled cell.
		Assert.Equal(new Vector2(10f, 8f), filled.Cells[0]);
		Assert.Equal(item.GetCompoundType(), Jellies.JellyManager.JellyAtPosition(filled.Cells[0]).CompoundType);
	}

	class FilledCells
	{
		public Vector2[] Cells;
		public static FilledCells Of(JellyMatrix matrix)
		{
			// Linear index i maps to column i % width and row i / width; with a width of 4, index
			// 9 is cell (1, 2).
			return new FilledCells { Cells = Enumerable.Range(0, matrix.Size.X * matrix.Size.Y).Where(i => !matrix.IsEmpty(i)).Select(i => new Vector2(i % matrix.Size.X, i / matrix.Size.X)).ToArray() };
		}
	}

	[Fact]
	public void CharacterLandingOnTheBedBouncesIt()
	{
		GameFixture.StartGame();
		JObject bed = ObjectTests.Place(JObjectType.Bed, 10, 10);
		BedObject view = (BedObject)bed.CurrentView;
		float restY = view.BounceObject.localPosition.y;
		// The character starts above the bed placed at cell (10, 10), moving down at 3.
		JCharacterController character = new JCharacterController(Jellies.CurrentWorld.CurrentRealm, new Vector2(10.5f, 11.5f));
		((PrimitiveCollider)character.Collider).Velocity = new Vector2(0f, -3f);

		// It keeps falling, as under gravity, and rests on the bed.
		float lowest = restY;
		for (int i = 0; i < 40; i++) {
			PlayerLoop.RunFrame();
			// Tracks the lowest local y of the bouncing part; the bounce must dip it more than 0.1
			// below rest.
			lowest = Mathf.Min(lowest, view.BounceObject.localPosition.y);
		}
		Assert.Same(bed, character.LastCollision);
		Assert.True(lowest < restY - 0.1f);
	}

	[Fact]
	public void TappedCoffeePotRattlesItsLidAndSteams()
	{
		GameFixture.StartGame();
		CoffeePotObject pot = (CoffeePotObject)ObjectTests.Place(JObjectType.CoffeePot, 12, 10).CurrentView;
		Camera camera = GameCamera.Instance.Camera;
		// The tap uses the game camera, not the GUI camera, at the pot's centre.
		ObjectTests.Touch(camera, pot.rootObject.Center, TouchPhase.Began);
		ObjectTests.Touch(camera, pot.rootObject.Center, TouchPhase.Ended);
		Input.SetTouches();
		PlayerLoop.RunFrames(20);
		Assert.True(pot.TriggerParticles.isPlaying);
		Assert.NotEqual(0f, pot.Lid.localRotation.eulerAngles.z);

		PlayerLoop.RunFrames(120);
		float z = pot.Lid.localRotation.eulerAngles.z;
		// eulerAngles wraps into 0 to 360, so a lid back at rest may read just under 360.
		Assert.True(z < 0.01f || z > 359.99f);
	}

	[Fact]
	public void MagicTriggersOnlyObjectsThatTakeItWithTheMagicEffect()
	{
		GameFixture.StartGame();
		JObject bomb = ObjectTests.Place(JObjectType.Bomb, 10, 10);
		JObject bed = ObjectTests.Place(JObjectType.Bed, 20, 10);
		bed.MagicTrigger();
		// The bed does not take magic, so no magic particles exist yet.
		Assert.Null(Jellies.Particles.MagicJelly);
		bomb.MagicTrigger();
		Assert.True(Jellies.Particles.MagicJelly.System.isPlaying);
		Assert.True(bomb.CurrentView.Locked);
		PlayerLoop.RunFrames(50);
		// Fifty frames after the trigger the bomb's view is gone while the bed's view remains.
		Assert.Null(bomb.CurrentView);
		Assert.NotNull(bed.CurrentView);
	}

	[Fact]
	public void MovingObjectRoundTripsAtVersionFour()
	{
		GameFixture.StartGame();
		JObject platform = ObjectTests.Place(JObjectType.MovingObject, 7, 3);
		platform.State.ToggleOn = true;
		platform.MovingObjectState.Timeslot = 2;
		platform.MovingObjectState.MovementGridPosition = 9;
		MemoryStream stream = new MemoryStream();
		platform.Write(new BinaryWriter(stream));
		// Rewinds so the reader starts where the writer began.
		stream.Position = 0;

		JObject loaded = new JObject();
		loaded.Read(new BinaryReader(stream));
		// The reader must consume exactly the bytes the writer produced.
		Assert.Equal(stream.Length, stream.Position);
		Assert.Equal(new Vector2i(7, 3), loaded.GridPosition);
		Assert.True(loaded.State.ToggleOn);
		Assert.Equal(2, loaded.MovingObjectState.Timeslot);
		Assert.Equal(9, loaded.MovingObjectState.MovementGridPosition);
		// Loading also recreates the moving platform, not just the saved fields.
		Assert.NotNull(loaded.GetMovingPlatform());
	}

	[Fact]
	public void ViewportAnchorPlacesAtTheAnchorPixelSnappedAndTakesTheOffsetBack()
	{
		PlayerLoop.Reset();
		Camera camera = new GameObject("Camera").AddComponent<Camera>();
		camera.orthographic = true;
		// Orthographic size 5 makes the view 10 units high; the assertions imply 1280 by 720
		// pixels, so one unit is 72 pixels.
		camera.orthographicSize = 5f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		GameObject anchored = new GameObject("Anchored");
		anchored.SetActive(false);
		ViewportAnchor anchor = anchored.AddComponent<ViewportAnchor>();
		anchor.ViewportCamera = camera;
		anchor.XAnchor = 2;
		anchor.Anchor = new Vector2(-1.003f, 1.004f);
		anchor.PixelCorrect = true;
		anchored.SetActive(true);

		Vector3 screen = camera.WorldToScreenPoint(anchored.transform.position);
		Assert.Equal(1280f - 73f, screen.x, 2);
		// 1.004 units up is about 72.29 pixels and 1.003 units in from the right is about 1207.78;
		// both expected values are these exact positions rounded down.
		Assert.Equal(72f, screen.y, 2);

		anchored.transform.position = new Vector3(0f, 0f, 0f);
		anchor.UpdateAnchor();
		// At the centre, UpdateAnchor recomputes the anchor: x is half the width (5 × 1280 / 720 ≈
		// 8.889) to the left of the right edge, and y is half the height above the bottom.
		Assert.Equal(-1280f / 720f * 5f, anchor.Anchor.x, 3);
		Assert.Equal(5f, anchor.Anchor.y, 3);
	}

	[Fact]
	public void PositionerIsFilledFromItsSubComponent()
	{
		PlayerLoop.Reset();
		// A Loader with touch input and audio is created before the positioner.
		new GameObject("Loader", typeof(Loader), typeof(TouchInputSystem), typeof(SimplyAudio));
		Positioner positioner = new GameObject("Positioner", typeof(Positioner), typeof(GuiPositioner)).GetComponent<Positioner>();
		PlayerLoop.RunFrame();
		Assert.Same(positioner.GetComponent<GuiPositioner>(), positioner.positioner);
		// After one frame the positioner's field points at its GuiPositioner, whose master points
		// back at it.
		Assert.Same(positioner, positioner.positioner.master);
	}
}
