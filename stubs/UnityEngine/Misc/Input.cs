// Stand-in for Unity's Input: the player has no input device, so everything reads zero or false; tests set the
// pointer and buttons through the setters, and a press or release set between frames counts for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Space = 32 }

	public static class Input
	{
		static readonly HashSet<int> held = new HashSet<int>();
		static readonly Dictionary<int, int> downFrame = new Dictionary<int, int>(), upFrame = new Dictionary<int, int>();
		const int KeyBase = 1000;

		static Input() { FrameLoop.OnReset += Clear; }
		static void Clear() { held.Clear(); downFrame.Clear(); upFrame.Clear(); mousePosition = Vector3.zero; multiTouchEnabled = true; }

		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetMouseButton(int button) { return held.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return downFrame.TryGetValue(button, out int f) && f == Time.frameCount; }
		public static bool GetKeyUp(KeyCode key) { return upFrame.TryGetValue(KeyBase + (int)key, out int f) && f == Time.frameCount; }

		/// <summary>Presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
		public static void SetMouseButton(int button, bool down) { Set(button, down); }
		/// <summary>Presses or releases a key.</summary>
		public static void SetKey(KeyCode key, bool down) { Set(KeyBase + (int)key, down); }

		static void Set(int id, bool down)
		{
			if (down == held.Contains(id)) return;
			if (down) held.Add(id); else held.Remove(id);
			(down ? downFrame : upFrame)[id] = Time.frameCount + 1;
		}
	}
}
