using UnityEngine;

namespace Lunar.Script.Editor.Utilities {
	/// <summary>
	/// Textures of the node editor, read from the resources folder.
	/// </summary>
	public static class ResourceManager {
		/// <summary>
		/// A copy of the texture at path (extension optional) with every pixel multiplied by tint;
		/// null when there is no such texture.
		/// </summary>
		public static Texture2D GetTintedTexture (string path, Color tint) {
			var source = Resources.Load<Texture2D>(System.IO.Path.ChangeExtension(path, null));
			if (source == null) return null;
			Color32[] pixels = source.GetPixels32();
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = (Color)pixels[i] * tint;
			var result = new Texture2D(source.width, source.height);
			result.SetPixels32(pixels);
			result.Apply();
			return result;
		}
	}
}
