using UnityEngine;

namespace Lunar.Utils
{
	/// <summary>
	/// The engine's log: writes to the Unity console, one line at a time from any thread.
	/// </summary>
	public static class Log
	{
		private static readonly object _lock = new object();

		public static void Write(LogKind kind, string text)
		{
			lock (_lock)
			{
				switch (kind)
				{
					case LogKind.Error: Debug.LogError(text); break;
					case LogKind.Warning: Debug.LogWarning(text); break;
					default: Debug.Log(kind + ": " + text); break;
				}
			}
		}
	}
}
