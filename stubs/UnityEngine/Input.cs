// Stand-in for the Unity engine: touch input. The host sets each frame's touches (SetTouches).
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		/// <summary>In screen pixels.</summary>
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		/// <summary>Stand-in only: the host sets this frame's touches.</summary>
		public static void SetTouches(params Touch[] touches) => Input.touches = touches;
	}
}
