// A stand-in for the Unity engine: the editor-only immediate GUI does nothing and returns its input.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static string TextField(string text) { return text; }
		public static bool Toggle(bool value, string text) { return value; }
		public static bool Button(string text) { return false; }
		public static void Label(string text) { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
	}

	public class GUIContent
	{
		public GUIContent(string text) { }
	}

	public enum EventType { Repaint = 7, Layout = 8 }

	public class Event
	{
		public EventType type = EventType.Layout;
		public static Event current { get; } = new Event();
	}
}
