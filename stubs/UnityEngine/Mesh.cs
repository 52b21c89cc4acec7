// Stand-in for the Unity engine: meshes (vertex data, bounds, combining), written from the callers.
// As in Unity, the array properties copy on get and set; unset arrays read as empty.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		int[] _triangles = new int[0];
		Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
		Color32[] _colors32 = new Color32[0];
		/// <summary>Set by MarkDynamic (a hint only).</summary>
		internal bool dynamic;

		/// <summary>Setting the vertices recalculates the bounds.</summary>
		public Vector3[] vertices { get => Copy(_vertices); set { _vertices = Copy(value); RecalculateBounds(); } }
		public int[] triangles { get => Copy(_triangles); set => _triangles = Copy(value); }
		public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
		public Vector2[] uv2 { get => Copy(_uv2); set => _uv2 = Copy(value); }
		public Color32[] colors32 { get => Copy(_colors32); set => _colors32 = Copy(value); }
		public int vertexCount => _vertices.Length;
		public Bounds bounds { get; set; }

		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

		public void MarkDynamic() => dynamic = true;

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = default; return; }
			var b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_triangles = new int[0];
			_uv = _uv2 = new Vector2[0];
			_colors32 = new Color32[0];
			bounds = default;
		}

		/// <summary>
		/// Replaces this mesh by the instances' meshes one after another (one triangle list): vertices
		/// through each instance's matrix, triangles offset; uv, uv2 and colors32 kept when any of the
		/// meshes has them (zeros for a mesh without).
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			var v = new List<Vector3>();
			var t = new List<int>();
			var uv = new List<Vector2>();
			var uv2 = new List<Vector2>();
			var c = new List<Color32>();
			bool anyUv = false, anyUv2 = false, anyC = false;
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m is null) continue;
				int n = m.vertexCount;
				foreach (int i in m._triangles) t.Add(i + v.Count);
				foreach (Vector3 p in m._vertices) v.Add(ci.transform.MultiplyPoint3x4(p));
				Put(uv, m._uv, n, ref anyUv);
				Put(uv2, m._uv2, n, ref anyUv2);
				Put(c, m._colors32, n, ref anyC);
			}
			_vertices = v.ToArray();
			_triangles = t.ToArray();
			_uv = anyUv ? uv.ToArray() : new Vector2[0];
			_uv2 = anyUv2 ? uv2.ToArray() : new Vector2[0];
			_colors32 = anyC ? c.ToArray() : new Color32[0];
			RecalculateBounds();
		}

		static void Put<T>(List<T> list, T[] a, int n, ref bool any)
		{
			any |= a.Length > 0;
			list.AddRange(a.Length == n ? a : new T[n]);
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
