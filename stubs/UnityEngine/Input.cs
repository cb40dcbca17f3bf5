// Stand-in for the Unity engine (UnityEngine): Input (touches the host sets through Engine.SetTouches).
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		internal Touch(Vector2 position, TouchPhase phase) { this.position = position; this.phase = phase; }
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		public static Touch[] touches => (Touch[])Engine.touches.Clone();
		public static int touchCount => Engine.touches.Length;
		public static Vector3 mousePosition => Engine.mousePosition;
	}
}
