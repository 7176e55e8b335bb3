// A stand-in for the Unity engine: screen and keys as the host sets them (none pressed by default; no mouse).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Return = 13, Escape = 27, A = 'a', C = 'c', D = 'd', E = 'e', Q = 'q', S = 's', U = 'u', W = 'w', X = 'x', Z = 'z', UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	/// <summary>Keys the host sets; a press counts as "down" until HostLoop.Frame ends the frame. No mouse moves or clicks.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return Vector3.zero; } }

		/// <summary>Host side: presses or releases a key.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && keys.Add(key)) keysDown.Add(key);
			else if (!pressed) keys.Remove(key);
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }

		internal static void EndFrame() { keysDown.Clear(); }
		internal static void Clear() { EndFrame(); keys.Clear(); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}
}
