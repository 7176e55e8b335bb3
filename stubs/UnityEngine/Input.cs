// A stand-in for the Unity engine: screen, keys and mouse as the host sets them (none pressed by default).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, Escape = 27, A = 'a', C = 'c', D = 'd', Q = 'q', S = 's', U = 'u', W = 'w', X = 'x', Z = 'z', UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	/// <summary>Keys and mouse button 0 the host sets; a press counts as "down" (a release as "up") until HostLoop.Frame ends the frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static bool mouse, mouseDown, mouseUp;

		/// <summary>Host side: the mouse's screen pixel, from the bottom left.</summary>
		public static Vector3 mousePosition { get; set; }

		/// <summary>Host side: presses or releases a key.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && keys.Add(key)) keysDown.Add(key);
			else if (!pressed) keys.Remove(key);
		}

		/// <summary>Host side: presses or releases mouse button 0.</summary>
		public static void SetMouseButton(bool pressed)
		{
			if (pressed != mouse) { mouseDown = pressed; mouseUp = !pressed; }
			mouse = pressed;
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		internal static void EndFrame() { keysDown.Clear(); mouseDown = mouseUp = false; }
		internal static void Clear() { EndFrame(); keys.Clear(); mouse = false; mousePosition = Vector3.zero; }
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
