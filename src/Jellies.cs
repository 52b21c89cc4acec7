using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Root of scene Game. Init creates what is not a scene object; the statics read from Instance
/// (audio from the Loader). Tick runs the current realm's collisions, renders its section and
/// ticks the input manager and the jelly groups.
/// </summary>
public class Jellies : RootBehaviour<Jellies>
{
	public GuiManager guiManager;
	public Particles particles;
	public InputManager inputManager;

	World world;
	ObjectPool objectPool;
	JObjects jObjects;
	DevicePerformance devicePerformance;
	InventoryManager inventoryManager;
	JellyGroupManager jellyGroupManager;
	Settings settings;
	Meshes meshes;
	JelliesRenderer jelliesRenderer;
	const float SwitchDelay = 1f;
	bool switching;

	public static SimplyAudio Audio { get { return Loader.Audio; } }
	public static World CurrentWorld { get { return Instance.world; } }
	public static JellyManager JellyManager { get { return CurrentWorld.CurrentRealm.JellyManager; } }
	public static ObjectPool ObjectPool { get { return Instance.objectPool; } }
	public static CollisionSystem CollisionSystem { get { return CurrentWorld.CurrentRealm.CollisionSystem; } }
	public static GuiManager GuiManager { get { return Instance.guiManager; } }
	public static JObjects JObjects { get { return Instance.jObjects; } }
	public static Particles Particles { get { return Instance.particles; } }
	public static DevicePerformance DevicePerformance { get { return Instance.devicePerformance; } }
	public static InventoryManager InventoryManager { get { return Instance.inventoryManager; } }
	public static JellyGroupManager JellyGroupManager { get { return Instance.jellyGroupManager; } }
	public static Settings Settings { get { return Instance.settings; } }
	public static Meshes Meshes { get { return Instance.meshes; } }
	public static JelliesRenderer JelliesRenderer { get { return Instance.jelliesRenderer; } }

	public override void Init()
	{
		settings = new Settings();
		objectPool = new ObjectPool();
		meshes = new Meshes();
		jelliesRenderer = new JelliesRenderer();
		jObjects = new JObjects();
		particles = new Particles();
		inventoryManager = new InventoryManager();
		jellyGroupManager = new JellyGroupManager();
		devicePerformance = new DevicePerformance();
		inputManager = new InputManager();
		// Last: its realms build sections that read the settings, meshes and pools above.
		world = new World();
	}

	public override void Tick()
	{
		Realm realm = CurrentWorld.CurrentRealm;
		realm.CollisionSystem.Update();
		inputManager.Tick();

		Camera camera = GameCamera.Instance.Camera;
		Vector2 bottomLeft = ScreenAlign.FrustumBottomLeft(camera);
		Vector2 topRight = ScreenAlign.FrustumTopRight(camera);
		realm.Section.Render(Rect.MinMaxRect(bottomLeft.x, bottomLeft.y, topRight.x, topRight.y));

		jellyGroupManager.Tick();
	}

	/// <summary>
	/// The camera follows position at once; after SwitchDelay (the door swings meanwhile)
	/// onSwitched runs while the door's realm is still current, then the other realm becomes
	/// current. A call while a switch is under way does nothing.
	/// </summary>
	public void SwitchRealm(JObjectView view, Vector2 position, Action onSwitched)
	{
		if (switching)
			return;
		switching = true;
		GameCamera.Instance.Follow(position);
		StartCoroutine(SwitchAfterDelay(onSwitched));
	}

	IEnumerator SwitchAfterDelay(Action onSwitched)
	{
		for (float time = 0f; time < SwitchDelay; time += Time.deltaTime)
			yield return null;
		onSwitched();
		CurrentWorld.SwitchCurrentRealm();
		switching = false;
	}
}
