// A stand-in for the Unity engine: Mathf and Random, computed for real.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		/// <summary>
		/// Only these two-argument overloads exist, with no int Min. Unity's Mathf also has
		/// Min(int, int) and params-array forms of Min and Max.
		/// </summary>
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		/// <summary>
		/// Clamp and Clamp01 are internal here and take floats only, so scripts in other assemblies
		/// cannot call them. In Unity both are public, and Clamp also has an int overload.
		/// </summary>
		internal static float Clamp(float v, float min, float max) { return v < min ? min : (v > max ? max : v); }
		internal static float Clamp01(float v) { return Clamp(v, 0f, 1f); }

		/// <summary>Linear interpolation, t clamped to [0, 1].</summary>
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }

		static readonly int[] perm = MakePermutation();

		static int[] MakePermutation()
		{
			var p = new int[512];
			for (int i = 0; i < 256; i++) p[i] = i;
			uint seed = 2463534242;
			for (int i = 255; i > 0; i--)
			{
				seed ^= seed << 13; seed ^= seed >> 17; seed ^= seed << 5;
				int j = (int)(seed % (uint)(i + 1));
				int t = p[i]; p[i] = p[j]; p[j] = t;
			}
			for (int i = 0; i < 256; i++) p[256 + i] = p[i];
			return p;
		}

		static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }

		static float Grad(int hash, float x, float y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		/// <summary>Deterministic 2-D gradient noise in [0, 1] (this stand-in's own, not the engine's exact values).</summary>
		public static float PerlinNoise(float x, float y)
		{
			float fx = (float)Math.Floor(x), fy = (float)Math.Floor(y);
			int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
			x -= fx; y -= fy;
			float u = Fade(x), v = Fade(y);
			int aa = perm[perm[xi] + yi], ab = perm[perm[xi] + yi + 1];
			int ba = perm[perm[xi + 1] + yi], bb = perm[perm[xi + 1] + yi + 1];
			float x1 = Grad(aa, x, y) + (Grad(ba, x - 1, y) - Grad(aa, x, y)) * u;
			float x2 = Grad(ab, x, y - 1) + (Grad(bb, x - 1, y - 1) - Grad(ab, x, y - 1)) * u;
			float n = x1 + (x2 - x1) * v;
			return Clamp01(0.5f + n * 0.5f);
		}
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>An integer in [min, max): the maximum is exclusive.</summary>
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }

		/// <summary>A float in [min, max]: both ends inclusive.</summary>
		public static float Range(float min, float max) { return min + rng.Next(0, (1 << 24) + 1) / (float)(1 << 24) * (max - min); }
	}
}
