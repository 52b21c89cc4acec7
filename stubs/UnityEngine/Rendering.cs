// Stand-in for the Unity engine: cameras (orthographic, unrotated), renderers, materials, shaders,
// the screen, system info and Graphics.DrawMesh, which records each draw of the frame instead of
// rendering. Written from the callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking along +z without rotation.</summary>
	public class Camera : Component
	{
		public float orthographicSize { get; set; } = 5;
		public bool orthographic { get; set; } = true;
		public float aspect => (float)Screen.width / Screen.height;

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (position.y - 0.5f) * 2 * orthographicSize, p.z + position.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3((position.x - p.x) / (2 * orthographicSize * aspect) + 0.5f, (position.y - p.y) / (2 * orthographicSize) + 0.5f, position.z - p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public static class Screen
	{
		public static int width { get; } = 1280;
		public static int height { get; } = 720;
	}

	public static class SystemInfo
	{
		public static int processorCount => Environment.ProcessorCount;
		/// <summary>In megabytes.</summary>
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
	}

	public class Renderer : Component
	{
		/// <summary>Shared with sharedMaterial (no per-renderer copy).</summary>
		public Material material { get; set; }
		public Material sharedMaterial { get => material; set => material = value; }

		/// <summary>The world box around the MeshFilter's mesh bounds (the position when there is none).</summary>
		public Bounds bounds
		{
			get
			{
				Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
				Transform t = transform;
				if (m is null) return new Bounds(t.position, Vector3.zero);
				Vector3 a = m.bounds.min, b = m.bounds.max;
				var r = new Bounds(t.TransformPoint(a), Vector3.zero);
				for (int i = 1; i < 8; i++)
					r.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, (i & 4) == 0 ? a.z : b.z)));
				return r;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		/// <summary>Shared with sharedMesh (no per-filter copy).</summary>
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get => mesh; set => mesh = value; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; } = 2000;
		public Material(Shader shader) { name = shader.name; }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			renderQueue = source.renderQueue;
		}
	}

	/// <summary>Stand-in only: one recorded Graphics.DrawMesh call.</summary>
	public struct DrawCall
	{
		public Mesh mesh;
		public Matrix4x4 matrix;
		public Material material;
		public int layer;
	}

	public static class Graphics
	{
		/// <summary>Stand-in record: this frame's draws.</summary>
		public static List<DrawCall> Draws { get; } = new List<DrawCall>();
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) =>
			Draws.Add(new DrawCall { mesh = mesh, matrix = matrix, material = material, layer = layer });
	}
}
