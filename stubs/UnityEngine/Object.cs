// Stand-in for the Unity engine: objects, game objects, components, behaviours and transforms,
// written from the callers (the game's scripts and its scenes built in code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base of the engine's objects. A destroyed object equals null, as in Unity.</summary>
	public class Object
	{
		internal bool destroyed;
		string _name;
		/// <summary>A component's name is its game object's.</summary>
		public string name
		{
			get => this is Component c ? c.gameObject.name : _name;
			set { if (this is Component c) c.gameObject.name = value; else _name = value; }
		}

		static bool Alive(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object x, Object y) => Alive(x) || Alive(y) ? ReferenceEquals(x, y) : true;
		public static bool operator !=(Object x, Object y) => !(x == y);
		public override string ToString() => name;
		/// <summary>DontSave keeps the object out of FindObjectsOfType; copies start without it.</summary>
		public HideFlags hideFlags { get; set; }

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj) { if (obj != null) PlayerLoop.toDestroy.Add(obj); }
		public static void DestroyObject(Object obj) => Destroy(obj);
		/// <summary>Destroys the object now (a game object with its children and components).</summary>
		public static void DestroyImmediate(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go) go.DestroyTree();
			else if (obj is Component c) c.gameObject.components.Remove(c);
			obj.destroyed = true;
		}

		/// <summary>Marks the object's game object to survive scene loads.</summary>
		public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).keep = true;

		/// <summary>Live objects of type T (game objects or components), in creation order, except those marked DontSave.</summary>
		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
		{
			var r = new List<T>();
			foreach (GameObject go in GameObject.all)
				if (includeInactive || go.activeInHierarchy)
				{
					if (go is T g && Listed(go)) r.Add(g);
					foreach (Component c in go.components) if (c is T t && Listed(c)) r.Add(t);
				}
			return r.ToArray();
		}
		static bool Listed(Object o) => (o.hideFlags & HideFlags.DontSave) == 0;

		/// <summary>
		/// Copies the game object (of a component: its game object, returning the copy's component) with
		/// its hierarchy and every component's fields. References to objects inside the copied hierarchy
		/// point at the copies (also inside arrays and lists, which are copied); others are kept.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject go = (original as Component)?.gameObject ?? original as GameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = go.CopyTree(map);
			foreach (var pair in map)
				if (pair.Key is Component c && c is not Transform)
					for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							f.SetValue(pair.Value, CopyValue(f.GetValue(c), map));
			copy.name = go.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.localScale = go.transform.localScale;
			copy.SetActive(go.active);
			return (T)map[original];
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
			if (v is Array a && a.Rank == 1)
			{
				var b = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < b.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map), i);
				return b;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) n.Add(CopyValue(e, map));
				return n;
			}
			return v;
		}
	}

	public class Component : Object
	{
		internal bool awoken, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] a = GetComponentsInChildren<T>(includeInactive);
			return a.Length > 0 ? a[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

		internal void Wake()
		{
			if (awoken) return;
			awoken = true;
			if (this is MonoBehaviour b) PlayerLoop.Call(b, "Awake");
		}
	}

	/// <summary>Its Awake, Start and Update (any visibility) are called by the frame loop.</summary>
	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in PlayerLoop.coroutines) if (c.owner == this) c.stopped = true;
			PlayerLoop.coroutines.RemoveAll(c => c.stopped);
		}
	}

	/// <summary>Its components get Awake once it is active in the hierarchy (those given to the
	/// constructor after all are added).</summary>
	public sealed class GameObject : Object
	{
		/// <summary>Every live game object, in creation order.</summary>
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true, keep;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			all.Add(this);
			transform = new Transform { gameObject = this };
			this.components.Add(transform);
			foreach (Type t in components) Add(t);
			Wake();
		}

		public Transform transform { get; }
		public int layer { get; set; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			active = value;
			Wake();
		}

		/// <summary>Runs Awake on the components of this hierarchy not yet awoken, when it is active.</summary>
		internal void Wake()
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray()) c.Wake();
			foreach (Transform t in transform.children.ToArray()) t.gameObject.Wake();
		}

		public T AddComponent<T>() where T : Component
		{
			Component c = Add(typeof(T));
			if (activeInHierarchy) c.Wake();
			return (T)c;
		}
		Component Add(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default;
		}
		public T[] GetComponents<T>()
		{
			var r = new List<T>();
			foreach (Component c in components) if (c is T t) r.Add(t);
			return r.ToArray();
		}
		/// <summary>This object's components and its children's, depth first.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(r, includeInactive);
			return r.ToArray();
		}
		void Collect<T>(List<T> r, bool includeInactive)
		{
			foreach (Component c in components) if (c is T t) r.Add(t);
			foreach (Transform ch in transform.children)
				if (includeInactive || ch.gameObject.active) ch.gameObject.Collect(r, includeInactive);
		}

		internal void DestroyTree()
		{
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.DestroyTree();
			transform.parent?.children.Remove(transform);
			foreach (Component c in components) c.destroyed = true;
			all.Remove(this);
			destroyed = true;
		}

		/// <summary>An inactive copy of this hierarchy with new components (fields not yet copied).</summary>
		internal GameObject CopyTree(Dictionary<object, object> map)
		{
			var copy = new GameObject(name) { active = false, layer = layer };
			map[this] = copy;
			map[transform] = copy.transform;
			foreach (Component c in components)
				if (c is not Transform) map[c] = copy.Add(c.GetType());
			foreach (Transform t in transform.children)
			{
				GameObject child = t.gameObject.CopyTree(map);
				child.transform.SetParent(copy.transform, false);
				child.transform.localPosition = t.localPosition;
				child.transform.localRotation = t.localRotation;
				child.transform.localScale = t.localScale;
				child.active = t.gameObject.active;
			}
			return copy;
		}
	}

	public enum Space { World }

	[Flags]
	public enum HideFlags { DontSave = 52 }

	/// <summary>Position, rotation and scale relative to the parent.</summary>
	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		/// <summary>Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent { get => _parent; set => SetParent(value, true); }
		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			_parent?.children.Remove(this);
			_parent = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
			gameObject.Wake();
		}
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public Vector3 position
		{
			get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent is null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

		public Vector3 TransformPoint(Vector3 position)
		{
			position = localPosition + localRotation * Vector3.Scale(localScale, position);
			return _parent is null ? position : _parent.TransformPoint(position);
		}
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if (_parent is not null) position = _parent.InverseTransformPoint(position);
			position = Quaternion.Inverse(localRotation) * (position - localPosition);
			return new Vector3(position.x / localScale.x, position.y / localScale.y, position.z / localScale.z);
		}
		/// <summary>About a world axis (the callers' only space).</summary>
		public void Rotate(Vector3 axis, float angle, Space relativeTo) => rotation = Quaternion.AngleAxis(angle, axis) * rotation;
	}
}
