// Stand-in for the Unity engine: the frame loop (Start, Update, coroutines, animators, deferred
// destruction), Time, coroutine waits and scene loading, written from the callers. Scenes are
// builders registered in code; the host runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>Stand-in only: runs the engine's frames.</summary>
	public static class PlayerLoop
	{
		public const float FrameTime = 1f / 60f;
		internal static List<Object> toDestroy = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// One frame: time advances, a pending scene activates, Start (once) then Update on the behaviours
		/// active in the hierarchy, coroutines resume, animators advance, end-of-frame waits resume, and
		/// the objects given to Destroy are destroyed.
		/// </summary>
		public static void RunFrame()
		{
			Graphics.Draws.Clear();
			Debug.Lines.Clear();
			Time.time += FrameTime;
			Time.frameCount++;
			SceneManager.Step();
			var behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.all)
				foreach (Component c in go.components) if (c is MonoBehaviour b) behaviours.Add(b);
			foreach (MonoBehaviour b in behaviours)
				if (Runs(b) && !b.started) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in behaviours)
				if (Runs(b) && b.started) Call(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.endOfFrame && Time.frameCount >= c.frame) Resume(c);
			foreach (GameObject go in GameObject.all.ToArray())
				foreach (Component c in go.components.ToArray()) if (c is Animator a) a.Advance(Time.deltaTime);
			foreach (Coroutine c in coroutines.ToArray())
				if (c.endOfFrame) Resume(c);
			foreach (Object o in toDestroy.ToArray()) Object.DestroyImmediate(o);
			toDestroy.Clear();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		/// <summary>Destroys every object and resets time, input and records (tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.all.ToArray()) Object.DestroyImmediate(go);
			toDestroy.Clear();
			coroutines.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			Input.SetTouches();
			Graphics.Draws.Clear();
			Debug.Lines.Clear();
			AudioSource.Played.Clear();
			SceneManager.Clear();
		}

		static bool Runs(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

		/// <summary>Calls the parameterless method of that name (any visibility) when the type has one;
		/// an IEnumerator it returns runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour target, string name)
		{
			Type type = target.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				methods[(type, name)] = m;
			}
			if (m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e)
				StartCoroutine(target, e);
		}

		/// <summary>Runs the routine up to its first yield; it then resumes in the frame loop.</summary>
		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
		}

		static void Resume(Coroutine c)
		{
			if (c.owner != null && c.owner.gameObject.activeInHierarchy) Step(c);
			else coroutines.Remove(c);
		}

		/// <summary>Advances the routine to its next wait; a yielded IEnumerator runs as a sub-routine.</summary>
		static void Step(Coroutine c)
		{
			while (!c.stopped && c.stack.Count > 0)
			{
				IEnumerator e = c.stack.Peek();
				if (!e.MoveNext()) { c.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator sub) { c.stack.Push(sub); continue; }
				c.endOfFrame = y is WaitForEndOfFrame;
				c.frame = Time.frameCount + 1;
				return;
			}
			coroutines.Remove(c);
		}
	}

	/// <summary>A running coroutine: its routines (nested ones on top) and what it waits for.</summary>
	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool endOfFrame, stopped;
		internal int frame;
	}

	public sealed class WaitForEndOfFrame { }

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>The fixed frame time, as smoothDeltaTime.</summary>
		public static float deltaTime => PlayerLoop.FrameTime;
		public static float smoothDeltaTime => PlayerLoop.FrameTime;
		public static int frameCount { get; internal set; }
	}

	/// <summary>A scene load: progress rises to 0.9 and waits there until activation is allowed.</summary>
	public class AsyncOperation
	{
		internal string scene;
		public bool allowSceneActivation { get; set; } = true;
		public float progress { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static AsyncOperation pending;

		/// <summary>Stand-in only: the name of the scene loaded last.</summary>
		public static string ActiveSceneName { get; private set; }

		/// <summary>Stand-in only: scenes are built in code; this registers a scene's builder.</summary>
		public static void RegisterScene(string sceneName, Action builder) => builders[sceneName] = builder;

		/// <summary>Replaces the scene now.</summary>
		public static void LoadScene(string sceneName) => Activate(sceneName);

		/// <summary>The scene is replaced by the frame loop once progress is 0.9 and activation is allowed.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) => pending = new AsyncOperation { scene = sceneName };

		/// <summary>Called at each frame's start: advances the pending load.</summary>
		internal static void Step()
		{
			if (pending == null) return;
			if (pending.progress >= 0.9f && pending.allowSceneActivation)
			{
				AsyncOperation op = pending;
				pending = null;
				Activate(op.scene);
				op.progress = 1;
			}
			else pending.progress = Math.Min(0.9f, pending.progress + 0.3f);
		}

		/// <summary>Destroys the root objects not marked DontDestroyOnLoad, then runs the builder.</summary>
		static void Activate(string sceneName)
		{
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent is null && !go.keep) Object.DestroyImmediate(go);
			ActiveSceneName = sceneName;
			builders[sceneName]();
		}

		internal static void Clear()
		{
			pending = null;
			ActiveSceneName = null;
		}
	}
}
