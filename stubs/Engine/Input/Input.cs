// Part of the engine stand-in (a stand-in, not the engine): the Input class, Touch and KeyCode. The state
// is what StandIn.HostInput delivered for the current frame (no real device is read).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { Escape = 27, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public static class Input
	{
		internal static readonly List<Touch> s_Touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>();
		internal static Vector3 s_MousePosition;

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition => s_MousePosition;
		public static int touchCount => s_Touches.Count;
		public static Touch[] touches => s_Touches.ToArray();

		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		// Mouse buttons: button 0 follows the first touch, as on a phone (Mouse0..2 key codes).
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
	}
}
