using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes "Loading" and "Game", built in code (this program has no engine scene files), with
/// blank placeholder art: unit quads with a plain material, silent clips.
/// </summary>
public static partial class Scenes
{
	static Mesh quadMesh;
	static Material plainMaterial;

	public static void Register()
	{
		SceneManager.RegisterScene("Loading", BuildLoading);
		SceneManager.RegisterScene("Game", BuildGame);
	}

	static void BuildLoading()
	{
		// The Loader holds the touch input and the audio, and outlives the scene.
		GameObject loader = new GameObject("Loader", typeof(Loader), typeof(TouchInputSystem), typeof(SimplyAudio));
		Object.DontDestroyOnLoad(loader);

		Camera("LoadingCamera", Vector3.zero, 5f);

		GameObject animationObject = Quad("LoadingAnimation", null, Vector3.zero, new Vector2(4f, 4f));
		LoadingAnimation loadingAnimation = animationObject.AddComponent<LoadingAnimation>();
		loadingAnimation.Materials = new Material[] { NewMaterial("Loading1"), NewMaterial("Loading2"), NewMaterial("Loading3") };
		// A looping one-second clip whose event at its hidden point swaps the material.
		AnimationClip clip = new AnimationClip();
		clip.name = "LoadingLoop";
		clip.length = 1f;
		clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "changeMaterial" });
		animationObject.AddComponent<Animator>().clip = clip;

		new GameObject("LoadingController").AddComponent<LoadingController>().loadingAnimation = loadingAnimation;

		GameObject fadeObject = Quad("FadeQuad", null, new Vector3(0f, 0f, -1f), new Vector2(20f, 12f));
		fadeObject.AddComponent<FadeQuad>().quad = fadeObject.GetComponent<Renderer>();
	}

	static void BuildGame()
	{
		GameObject root = new GameObject("Jellies", typeof(Jellies), typeof(JelliesAudioHubGame));
		JelliesAudioHubGame hub = root.GetComponent<JelliesAudioHubGame>();
		hub.DoorOpens = Effect("DoorOpens");
		hub.JellyWakeUp = Effect("JellyWakeUp");
		hub.SelectItemInInventory = Effect("SelectItemInInventory");
		hub.PickUpJellyFromInventory = Effect("PickUpJellyFromInventory");
		hub.PickUpItemFromInventory = Effect("PickUpItemFromInventory");
		hub.PlaceObject = Effect("PlaceObject");
		hub.MoveScrollBall = new SALoop { Clip = SilentClip("MoveScrollBall") };
		hub.BrakeScrollBall = new SALoop { Clip = SilentClip("BrakeScrollBall") };

		Camera gameCamera = Camera("GameCamera", new Vector3(16f, 10f, 0f), 8f);
		gameCamera.gameObject.AddComponent<GameCamera>().Camera = gameCamera;

		root.GetComponent<Jellies>().guiManager = BuildGui(Camera("GuiCamera", Vector3.zero, 5f));
	}

	static Camera Camera(string name, Vector3 position, float size)
	{
		Camera camera = new GameObject(name).AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = size;
		camera.transform.position = position + new Vector3(0f, 0f, -10f);
		return camera;
	}

	/// <summary>An effect with a silent placeholder clip.</summary>
	public static SAEffect Effect(string name)
	{
		return new SAEffect { Clip = SilentClip(name) };
	}

	static Material NewMaterial(string name)
	{
		if(plainMaterial == null) {
			plainMaterial = new Material(Shader.Find("Unlit/Color"));
		}
		Material material = new Material(plainMaterial);
		material.name = name;
		return material;
	}

	/// <summary>Blank placeholder art: a quad of the given size with its own plain material.</summary>
	public static GameObject Quad(string name, Transform parent, Vector3 localPosition, Vector2 size)
	{
		if(quadMesh == null) {
			quadMesh = JellyMeshLib.Quad(-0.5f, -0.5f, 0.5f, 0.5f);
		}
		GameObject quad = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
		quad.GetComponent<MeshFilter>().sharedMesh = quadMesh;
		quad.GetComponent<MeshRenderer>().sharedMaterial = NewMaterial(name);
		if(parent != null) {
			quad.transform.SetParent(parent, false);
		}
		quad.transform.localPosition = localPosition;
		quad.transform.localScale = new Vector3(size.x, size.y, 1f);
		return quad;
	}

	/// <summary>A silent placeholder clip of a tenth of a second.</summary>
	public static AudioClip SilentClip(string name)
	{
		return AudioClip.Create(name, 4410, 1, 44100, false);
	}
}
