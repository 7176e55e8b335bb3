// A stand-in for the Unity engine: the player loop (HostLoop, not engine API), Time, Application and Debug.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Plays the engine's player loop for a host program or a test: Frame advances Time and sends
	/// Start (once), FixedUpdate, Update and LateUpdate to every active and enabled MonoBehaviour.
	/// </summary>
	public static class HostLoop
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static void Frame(float deltaTime)
		{
			Application.isPlaying = true;
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			try
			{
				var list = Behaviours();
				foreach (var b in list)
					if (Live(b) && !b.started) { b.started = true; Send(b, "Start"); }
				foreach (var message in new[] { "FixedUpdate", "Update", "LateUpdate" })
					foreach (var b in list)
						if (Live(b) && b.started) Send(b, message);
			}
			finally
			{
				Input.EndFrame();
			}
		}

		/// <summary>Sends OnApplicationQuit to every active MonoBehaviour.</summary>
		public static void Quit() { Broadcast("OnApplicationQuit"); }

		/// <summary>Sends a message (e.g. OnAudioFilterRead with its arguments) to every active and enabled MonoBehaviour.</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (var b in Behaviours())
				if (Live(b)) Send(b, message, args);
		}

		/// <summary>For tests: destroys every live object, clears input and sets time back to 0.</summary>
		public static void Reset()
		{
			foreach (var go in GameObject.all.ToArray())
				if (go.transform.parent == null) Object.DestroyImmediate(go);
			GameObject.all.Clear();
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0;
			Time.timeScale = 1;
			Application.isPlaying = false;
			Input.Clear();
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in GameObject.all.ToArray())
				foreach (var c in go.components)
					if (c is MonoBehaviour b) list.Add(b);
			return list;
		}

		static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy; }

		/// <summary>Calls a message method (private or not, declared on the type or a base type) if the behaviour has one.</summary>
		internal static void Send(Behaviour b, string message, params object[] args)
		{
			var key = (b.GetType(), message, args.Length);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var t = b.GetType(); m == null && t != null; t = t.BaseType)
					foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (candidate.Name == message && candidate.GetParameters().Length == args.Length) { m = candidate; break; }
				methods[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}
	}

	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; internal set; } = 1;

		/// <summary>Real seconds since start.</summary>
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Application
	{
		/// <summary>True once the host loop runs.</summary>
		public static bool isPlaying { get; internal set; }
		public static int targetFrameRate { get; set; } = -1;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}
}
