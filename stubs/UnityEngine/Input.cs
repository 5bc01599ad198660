// Stand-in for Unity's engine Input: no device here. The state is what a test or the host sets; per-frame state clears after each Step.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly bool[] s_MouseDown = new bool[3], s_MouseHeld = new bool[3], s_MouseUp = new bool[3];
		static readonly List<Touch> s_Touches = new List<Touch>();

		/// <summary>
		/// Both are settable and simply hold the last value a test or the host set, unlike Unity,
		/// where they are read-only and report the device.
		/// </summary>
		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; set; }

		// --- set by a test or the host ---
		public static void SetKeyDown(KeyCode key) { s_Down.Add(key); }
		public static void SetMouseButtonDown(int button, Vector3 position) { mousePosition = position; s_MouseDown[button] = s_MouseHeld[button] = true; }
		public static void SetMouseButtonUp(int button, Vector3 position) { mousePosition = position; s_MouseUp[button] = true; s_MouseHeld[button] = false; }
		// touches seen this frame (cleared after the next Step)
		public static void SetTouches(params Touch[] touches) { s_Touches.Clear(); s_Touches.AddRange(touches); }

		// --- Unity API ---
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
		public static bool GetMouseButton(int button) { return s_MouseHeld[button]; }
		public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		internal static void EndFrame()
		{
			s_Down.Clear(); s_Touches.Clear();
			for (int i = 0; i < 3; i++) s_MouseDown[i] = s_MouseUp[i] = false;
		}
		internal static void Reset()
		{
			EndFrame();
			for (int i = 0; i < 3; i++) s_MouseHeld[i] = false;
			acceleration = Vector3.zero;
			mousePosition = Vector3.zero;
		}
	}
}
