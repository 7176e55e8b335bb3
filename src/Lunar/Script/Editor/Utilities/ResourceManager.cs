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
			for (int i = 0; i < pixels.Length; i++) {
				Color32 p = pixels[i];
				pixels[i] = new Color32((byte)(p.r * tint.r), (byte)(p.g * tint.g), (byte)(p.b * tint.b), (byte)(p.a * tint.a));
			}
			var result = new Texture2D(source.width, source.height, TextureFormat.ARGB32, false);
			result.SetPixels32(pixels);
			result.Apply();
			return result;
		}
	}
}
