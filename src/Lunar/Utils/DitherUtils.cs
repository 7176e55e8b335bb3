using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Utils
{
	/// <summary>
	/// Ordered dithering: threshold matrices in 0..1 (row-major, index x + y * size) and their
	/// textures.
	/// </summary>
	public static class DitherUtils
	{
		public static readonly float[] Bayer2x2 = { 0f, 0.5f, 0.75f, 0.25f };
		public static readonly float[] Bayer4x4 = Bayer(Bayer2x2, 2);
		public static readonly float[] Bayer8x8 = Bayer(Bayer4x4, 4);
		public static readonly float[] Cluster4x4 = Scale(new[] {
			12, 5, 6, 13,
			4, 0, 1, 7,
			11, 3, 2, 8,
			15, 10, 9, 14 }, 16);
		public static readonly float[] Cluster8x8 = Scale(new[] {
			24, 10, 12, 26, 35, 47, 49, 37,
			8, 0, 2, 14, 45, 59, 61, 51,
			22, 6, 4, 16, 43, 57, 63, 53,
			30, 20, 18, 28, 33, 41, 55, 39,
			34, 46, 48, 36, 25, 11, 13, 27,
			44, 58, 60, 50, 9, 1, 3, 15,
			42, 56, 62, 52, 23, 7, 5, 17,
			32, 40, 54, 38, 31, 21, 19, 29 }, 64);

		private static readonly Dictionary<DitherMode, Texture2D> _textures = new Dictionary<DitherMode, Texture2D>();

		/// <summary>
		/// The Bayer matrix of twice the size: each cell m becomes 4m, 4m+2, 4m+3, 4m+1.
		/// </summary>
		private static float[] Bayer(float[] m, int size)
		{
			int n = size * 2;
			var result = new float[n * n];
			for (int y = 0; y < n; y++)
				for (int x = 0; x < n; x++)
					result[x + y * n] = m[(x % size) + (y % size) * size] + Bayer2x2[(x / size) + (y / size) * 2] / (size * size);
			return result;
		}

		private static float[] Scale(int[] m, int count)
		{
			var result = new float[m.Length];
			for (int i = 0; i < m.Length; i++) result[i] = m[i] / (float)count;
			return result;
		}

		private static float[] GetMatrix(DitherMode mode)
		{
			switch (mode)
			{
				case DitherMode.Bayer2x2: return Bayer2x2;
				case DitherMode.Bayer4x4: return Bayer4x4;
				case DitherMode.Bayer8x8: return Bayer8x8;
				case DitherMode.Cluster4x4: return Cluster4x4;
				case DitherMode.Cluster8x8: return Cluster8x8;
				default: return new[] { 0f };
			}
		}

		/// <summary>
		/// True when value is above the threshold at (x, y): 0 never draws, 1 always does.
		/// </summary>
		public static bool ColorDither(DitherMode mode, int x, int y, float value)
		{
			float[] m = GetMatrix(mode);
			int size = (int)System.Math.Sqrt(m.Length);
			return value > m[(x & (size - 1)) + (y & (size - 1)) * size];
		}

		/// <summary>
		/// The matrix as a greyscale texture (one texel per cell), point-filtered and repeating;
		/// made once per mode.
		/// </summary>
		public static Texture2D GetTexture(DitherMode mode)
		{
			if (_textures.TryGetValue(mode, out var texture) && texture != null) return texture;
			float[] m = GetMatrix(mode);
			int size = (int)System.Math.Sqrt(m.Length);
			var pixels = new Color32[m.Length];
			for (int y = 0; y < size; y++)
				for (int x = 0; x < size; x++)
				{
					byte v = (byte)(m[x + y * size] * 255f + 0.5f);
					pixels[x + y * size] = new Color32(v, v, v, 255);
				}
			texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
			texture.filterMode = FilterMode.Point;
			texture.wrapMode = TextureWrapMode.Repeat;
			texture.SetPixels32(pixels);
			texture.Apply();
			_textures[mode] = texture;
			return texture;
		}
	}
}
