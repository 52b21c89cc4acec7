// Stand-in for the Unity engine: Debug (logs to standard error, lines recorded), JsonUtility (over
// System.Text.Json, public fields), Application, LayerMask, attributes and BoxCollider2D.
// Written from the callers.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Stand-in record: this frame's Debug.DrawLine calls.</summary>
		public static List<(Vector3 start, Vector3 end, Color color)> Lines { get; } = new List<(Vector3, Vector3, Color)>();
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void DrawLine(Vector3 start, Vector3 end, Color color) => Lines.Add((start, end, color));
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>Reads the public fields (and properties) named in the JSON; an empty string gives null.</summary>
		public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, options);
	}

	public static class Application
	{
		public static bool isEditor => false;
	}

	public struct LayerMask
	{
		/// <summary>Unity's built-in layers the callers name ("Default" 0, "UI" 5); -1 for any other name.</summary>
		public static int NameToLayer(string layerName) => layerName switch { "Default" => 0, "UI" => 5, _ => -1 };
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	public class BoxCollider2D : Component
	{
		public Vector2 offset { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
	}
}
