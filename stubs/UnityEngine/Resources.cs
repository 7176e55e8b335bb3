// A stand-in for the Unity engine: Resources reads assets from a folder on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Loads assets from the resources folder: Resources.Folder when set, else the environment variable
	/// UNITY_RESOURCES, else the repository's Resources/ (the folder holding both Resources/ and src/,
	/// found by walking up from the program and the current directory).
	/// TextAsset from .xml/.txt/.bytes, Texture2D from .png, AudioClip from .wav; prefabs are not loaded (null).
	/// </summary>
	public static class Resources
	{
		static string folder;

		public static string Folder
		{
			get { return folder ?? Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? FindRepositoryResources(); }
			set { folder = value; }
		}

		static string FindRepositoryResources()
		{
			foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					var res = Path.Combine(dir.FullName, "Resources");
					if (Directory.Exists(res) && Directory.Exists(Path.Combine(dir.FullName, "src"))) return res;
				}
			return null;
		}

		static readonly Dictionary<Type, string[]> extensions = new Dictionary<Type, string[]>
		{
			{ typeof(TextAsset), new[] { ".xml", ".txt", ".bytes" } },
			{ typeof(Texture2D), new[] { ".png" } },
			{ typeof(AudioClip), new[] { ".wav" } },
		};

		static string[] ExtensionsFor(Type type)
		{
			foreach (var pair in extensions)
				if (type.IsAssignableFrom(pair.Key)) return pair.Value;
			return new string[0];
		}

		public static T Load<T>(string path) where T : Object
		{
			var root = Folder;
			if (root == null) return null;
			foreach (var ext in ExtensionsFor(typeof(T)))
			{
				var file = Path.Combine(root, path + ext);
				if (File.Exists(file)) return (T)LoadFile(file);
			}
			return null;
		}

		/// <summary>Every asset of the type in the folder and its subfolders, by file name.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var result = new List<T>();
			var root = Folder;
			var dir = root == null ? null : Path.Combine(root, path);
			if (dir == null || !Directory.Exists(dir)) return result.ToArray();
			var exts = ExtensionsFor(typeof(T));
			var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (var file in files)
				if (Array.IndexOf(exts, Path.GetExtension(file).ToLowerInvariant()) >= 0)
					result.Add((T)LoadFile(file));
			return result.ToArray();
		}

		static Object LoadFile(string file)
		{
			var name = Path.GetFileNameWithoutExtension(file);
			var bytes = File.ReadAllBytes(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png": return Texture2D.FromPng(name, bytes);
				case ".wav": return AudioClip.FromWav(name, bytes);
				default: return new TextAsset(name, bytes);
			}
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }

		/// <summary>The bytes as UTF-8 text (a byte order mark is dropped).</summary>
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Length in seconds, from the WAV header.</summary>
		public float length { get; private set; }

		internal static AudioClip FromWav(string name, byte[] b)
		{
			var clip = new AudioClip { name = name };
			int channels = 1, rate = 0, bits = 16;
			for (int pos = 12; pos + 8 <= b.Length;)
			{
				string id = Encoding.ASCII.GetString(b, pos, 4);
				int size = BitConverter.ToInt32(b, pos + 4);
				if (id == "fmt ")
				{
					channels = BitConverter.ToInt16(b, pos + 10);
					rate = BitConverter.ToInt32(b, pos + 12);
					bits = BitConverter.ToInt16(b, pos + 22);
				}
				else if (id == "data" && rate > 0)
				{
					size = Math.Min(size, b.Length - pos - 8);
					clip.length = (float)size / (channels * (bits / 8)) / rate;
				}
				pos += 8 + size + (size & 1);
			}
			return clip;
		}
	}
}
