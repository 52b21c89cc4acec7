/*
 * Tests objects: placement, taps that toggle and delete, drags from the inventory, the door's
 * realm switch, blueprint layers, reading each save version, debounce, clamping, bomb chains and
 * the clock. Place and the camera Touch are internal and shared with FeatureTests. Each Touch sets
 * one finger-0 touch and runs one frame, so taps and drags are chains of frames, and touches stay
 * set until Input.SetTouches clears them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Blueprint = JObjectBlueprint;
using Object = UnityEngine.Object;

public class ObjectTests
{
	internal static JObject Place(JObjectType type, int x, int y)
	{
		// Builds the object from its type's blueprint, moves it to cell (x, y), and adds it to the
		// current realm.
		JObject obj = new JObject(Jellies.JObjects.BlueprintForType(type));
		obj.SetGridPosition(new Vector2i(x, y));
		obj.Blueprint = obj.Blueprint;
		Jellies.CurrentWorld.CurrentRealm.AddObject(obj, false, false, false);
		return obj;
	}

	static void Touch(Vector2 position, TouchPhase phase)
	{
		// Finger 0 only; the touch stays in Input after this frame until it is replaced or
		// cleared.
		Input.SetTouches(new Touch { fingerId = 0, position = position, phase = phase });
		PlayerLoop.RunFrame();
	}

	internal static void Touch(Camera camera, Vector3 world, TouchPhase phase)
	{
		Touch(camera.WorldToScreenPoint(world), phase);
	}

	static void Tap(Vector3 world)
	{
		// Defaults to the game camera for taps on objects in the world.
		Tap(GameCamera.Instance.Camera, world);
	}

	static void Tap(Camera camera, Vector3 world)
	{
		Touch(camera, world, TouchPhase.Began);
		Touch(camera, world, TouchPhase.Ended);
		// One more frame after the release lets the tap be handled.
		PlayerLoop.RunFrame();
	}

	[Fact]
	public void TapTriggersAndSecondTapDeletes()
	{
		GameFixture.StartGame();
		// Under the toolbar's plate: the touch is the GUI's.
		JObject hidden = Place(JObjectType.CoffeePot, 8, 2);
		Tap(hidden.Center);
		Assert.False(hidden.State.ToggleOn);
		JObject pot = Place(JObjectType.CoffeePot, 15, 9);
		// The first tap toggles the pot on; the second deletes it, removing both its view and its
		// entry in the realm.
		Tap(pot.Center);
		Assert.True(pot.State.ToggleOn);
		Tap(pot.Center);
		Assert.Null(pot.CurrentView);
		Assert.DoesNotContain(pot, Jellies.CurrentWorld.CurrentRealm.Objects);
	}

	static void Drag(Camera camera, Vector3 from, Vector3 to)
	{
		Touch(camera, from, TouchPhase.Began);
		for (int i = 1; i <= 10; i++) {
			Touch(camera, Vector3.Lerp(from, to, i / 10f), TouchPhase.Moved);
		}
		Touch(camera, to, TouchPhase.Ended);
		Input.SetTouches();
		// Touches are cleared and 60 frames run so the drop settles before any asserts.
		PlayerLoop.RunFrames(60);
	}

	[Fact]
	public void InventoryObjectDraggedIntoWorldJoinsItAndOverGuiIsDropped()
	{
		GameFixture.StartGame();
		Inventory inventory = Jellies.GuiManager.Toolbar.Inventory;
		inventory.SetActive(true);
		PlayerLoop.RunFrames(120);
		Camera gui = Jellies.GuiManager.Camera;
		Tap(gui, inventory.InventoryTabs.GetTabForCategory(InventoryCategory.Objects).transform.position);
		InventoryObjectItem item = inventory.GetComponentsInChildren<InventoryObjectItem>().First(i => i.Type == JObjectType.Bomb);
		Vector3 from = item.transform.position;

		// Cleared so only sounds from this drag are checked.
		AudioSource.Played.Clear();
		Touch(gui, from, TouchPhase.Began);
		Touch(gui, from + new Vector3(0f, 0.3f, 0f), TouchPhase.Moved);
		// Held over the GUI, the one-cell bomb shows at its GUI scale.
		Assert.Equal(0.6f, Object.FindObjectsOfType<BombObject>().Single().transform.localScale.x, 3);
		Touch(gui, from + new Vector3(0f, 0.3f, 0f), TouchPhase.Ended);
		Input.SetTouches();
		PlayerLoop.RunFrames(60);
		Assert.Contains("PickUpItemFromInventory", AudioSource.Played);
		// Released while still over the GUI, the dragged bomb view is removed.
		Assert.Empty(Object.FindObjectsOfType<BombObject>());

		// Dropping at the screen's centre adds exactly one bomb object to the realm, with one
		// view.
		Drag(gui, from, gui.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f)));
		Assert.Single(Jellies.CurrentWorld.CurrentRealm.Objects, o => o.Blueprint.Type == JObjectType.Bomb);
		Assert.Single(Object.FindObjectsOfType<BombObject>());
	}

	[Fact]
	public void DoorPopupTapSwingsTheDoorThenSwitchesRealmWithEveryCharacterInIt()
	{
		GameFixture.StartGame();
		World world = Jellies.CurrentWorld;
		JObject door = Place(JObjectType.Door, 14, 8);
		JCharacterController first = new JCharacterController(world.CurrentRealm, new Vector2(14.5f, 8f));
		JCharacterController second = new JCharacterController(world.CurrentRealm, new Vector2(14.6f, 8f));
		// Fifteen frames let the door's view appear before it is read.
		PlayerLoop.RunFrames(15);
		DoorObject view = (DoorObject)door.CurrentView;
		// A tap 2 units above the door hits the popup: the door swings but the realm stays
		// outdoors.
		Tap(view.transform.position + new Vector3(0f, 2f, 0f));
		PlayerLoop.RunFrames(30);
		Assert.Same(world.OutdoorRealm, world.CurrentRealm);
		Assert.InRange(view.Door.eulerAngles.y, 90f, 150f);

		Tap(door.Center);
		PlayerLoop.RunFrames(120);
		Assert.Same(world.IndoorRealm, world.CurrentRealm);
		// After the switch no character overlaps the door in the outdoor realm, and both
		// characters arrive at the same position.
		Assert.False(world.OutdoorRealm.CollisionSystem.HitTest(door.Collider.Bounds, CollisionLayer.Characters));
		Assert.Equal(first.Collider.Position, second.Collider.Position);
	}

	[Theory]
	[InlineData(Blueprint.CollisionBehaviour.Blocking, Blueprint.EdgeBehaviour.Jump, Blueprint.EdgeBehaviour.NoJump, CollisionLayer.BlockingObjects, CollisionDirection.All)]
	[InlineData(Blueprint.CollisionBehaviour.Collectible, Blueprint.EdgeBehaviour.NoJump, Blueprint.EdgeBehaviour.NoJump, CollisionLayer.CollectibleObjects, CollisionDirection.All)]
	[InlineData(Blueprint.CollisionBehaviour.Climbable, Blueprint.EdgeBehaviour.NoJump, Blueprint.EdgeBehaviour.NoJump, CollisionLayer.ClimbableObjects, CollisionDirection.All)]
	[InlineData(Blueprint.CollisionBehaviour.None, Blueprint.EdgeBehaviour.Jump, Blueprint.EdgeBehaviour.NoJump, CollisionLayer.JellyBehaviourObjects, CollisionDirection.Down)]
	[InlineData(Blueprint.CollisionBehaviour.None, Blueprint.EdgeBehaviour.NoJump, Blueprint.EdgeBehaviour.Jump, CollisionLayer.JellyBehaviourObjects, CollisionDirection.Up | CollisionDirection.Right)]
	[InlineData(Blueprint.CollisionBehaviour.None, Blueprint.EdgeBehaviour.NoJump, Blueprint.EdgeBehaviour.NoJump, CollisionLayer.Objects, CollisionDirection.All)]
	public void BlueprintGivesLayerAndJumpDirections(Blueprint.CollisionBehaviour collision, Blueprint.EdgeBehaviour top, Blueprint.EdgeBehaviour bottomAndLeft, CollisionLayer layer, CollisionDirection direction)
	{
		PlayerLoop.Reset();
		// The prefab has a 1 by 1 BoxCollider2D.
		GameObject prefab = new GameObject("Prefab", typeof(BoxCollider2D));
		prefab.GetComponent<BoxCollider2D>().size = Vector2.one;
		JObject obj = new JObject(new Blueprint {
			Prefab = prefab.AddComponent<JObjectView>(), Size = Vector2.one, ColliderBehaviour = collision,
			TopBehaviour = top, BottomBehaviour = bottomAndLeft, LeftBehaviour = bottomAndLeft
		});
		Assert.Equal(layer, obj.Collider.Layer);
		Assert.Equal(direction, obj.Collider.CollisionDirection);
	}

	[Theory]
	[InlineData(1, 3, 2, false, 18)]
	[InlineData(2, 3, 2, true, 18)]
	[InlineData(3, 3, 2, true, 18)]
	[InlineData(4, 3, 2, true, 7)]
	[InlineData(9, 1, 1, true, 18)]
	public void ReadsEachVersion(int version, int x, int y, bool toggle, int movementGridPosition)
	{
		GameFixture.StartGame();
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write(version);
		writer.Write((int)JObjectType.MovingObject);
		if (version < 3) {
			writer.Write(3.9f);
			writer.Write(2.2f);
		} else {
			writer.Write(3);
			writer.Write(2);
		}
		if (version > 1) {
			writer.Write(true);
		}
		writer.Write((byte)5);
		writer.Write((byte)7);
		stream.Position = 0;

		JObject obj = new JObject();
		// The preset cell and toggle show which fields each version overwrites.
		obj.SetGridPosition(new Vector2i(1, 1));
		obj.State.ToggleOn = true;
		Assert.True(obj.Read(new BinaryReader(stream)));

		Assert.Equal(new Vector2i(x, y), obj.GridPosition);
		Assert.Equal(toggle, obj.State.ToggleOn);
		Assert.Equal(movementGridPosition, obj.MovingObjectState.MovementGridPosition);
		Assert.Equal(JObjectType.MovingObject, obj.Blueprint.Type);
		Assert.True(obj.LoadedFromDisk);
	}

	[Fact]
	public void ToggleIsDebounced()
	{
		GameFixture.StartGame();
		JObject pot = Place(JObjectType.CoffeePot, 10, 10);
		pot.CurrentView.OnTap();
		pot.CurrentView.OnTap();
		// Two taps in the same frame count once, so the toggle stays on.
		Assert.True(pot.State.ToggleOn);

		PlayerLoop.RunFrames(4);
		pot.CurrentView.OnTap();
		// After four frames a tap is accepted again and turns it off.
		Assert.False(pot.State.ToggleOn);
	}

	[Fact]
	public void ReleasedObjectIsClampedIntoTheWorld()
	{
		GameFixture.StartGame();
		JObject clock = Place(JObjectType.Clock, 15, 9);
		Camera camera = GameCamera.Instance.Camera;
		Vector2 start = camera.WorldToScreenPoint(clock.Center);
		// Far below the screen, so the release point lies outside the world.
		Vector2 below = new Vector2(start.x, -5000f);

		Touch(start, TouchPhase.Began);
		// A 40-pixel move starts the drag before the finger jumps below.
		Touch(start - new Vector2(0f, 40f), TouchPhase.Moved);
		for (int i = 0; i < 5; i++) {
			Touch(below, TouchPhase.Moved);
		}
		Assert.True(clock.CurrentView.IsMoving());
		Touch(below, TouchPhase.Ended);
		Input.SetTouches();
		PlayerLoop.RunFrames(90);

		// The release is clamped to row 0, and the clock stays in the realm.
		Assert.Equal(0, clock.GridPosition.Y);
		Assert.False(clock.CurrentView.IsMoving());
		Assert.Contains(clock, Jellies.CurrentWorld.CurrentRealm.Objects);
	}

	[Fact]
	public void BombSetsOffBombInItsBlast()
	{
		GameFixture.StartGame();
		JObject first = Place(JObjectType.Bomb, 10, 10);
		JObject second = Place(JObjectType.Bomb, 11, 10);
		first.CurrentView.OnTap();

		PlayerLoop.RunFrames(125);
		Assert.Null(first.CurrentView);
		// After 125 frames the first bomb is gone and the second, within its blast, is set off and
		// locked.
		Assert.True(second.CurrentView.Locked);

		PlayerLoop.RunFrames(40);
		Assert.Null(second.CurrentView);
		Assert.DoesNotContain(second, Jellies.CurrentWorld.CurrentRealm.Objects);
	}

	static float HourAngle(DateTime t)
	{
		// Seconds since midnight over 3600 give hours; for example 15:30:00 gives 55800 / 3600 =
		// 15.5, then 3.5, then 105 degrees.
		float hour = (t.Minute * 60 + t.Hour * 3600 + t.Second) / 3600f;
		return (hour > 12 ? hour - 12 : hour) / 12f * 360f;
	}

	[Fact]
	public void ClockArmsFollowLocalTime()
	{
		GameFixture.StartGame();
		ClockObject clock = (ClockObject)Place(JObjectType.Clock, 10, 10).CurrentView;
		clock.OnTap();
		PlayerLoop.RunFrames(10);
		// Set while the face wobbles, read once it has settled.
		DateTime before = DateTime.Now;
		// before and after bracket the moment UpdateAngles reads the time, so the expected hour
		// angle lies between them.
		clock.UpdateAngles();
		DateTime after = DateTime.Now;
		PlayerLoop.RunFrames(120);

		float hours = clock.HoursArm.eulerAngles.z;
		Assert.InRange(hours, HourAngle(before) - 0.01f, HourAngle(after) + 0.01f);
		float minutes = clock.MinutesArm.eulerAngles.z;
		// The minutes arm is at 6 degrees per minute for one of the two timestamps, since the
		// minute may change between them.
		Assert.True(Math.Abs(minutes - before.Minute * 6f) < 0.01f || Math.Abs(minutes - after.Minute * 6f) < 0.01f);
	}
}
