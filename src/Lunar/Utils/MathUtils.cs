using System;
using UnityEngine;

namespace Lunar.Utils
{
	/// <summary>
	/// Number helpers shared by the engine. Random draws come from UnityEngine.Random.
	/// </summary>
	public static class MathUtils
	{
		public static float Abs(float x) => x < 0 ? -x : x;
		public static int Min(int a, int b) => a < b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Sign(float x) => x > 0 ? 1 : (x < 0 ? -1 : 0);
		public static float Sin(float x) => (float)Math.Sin(x);
		public static float Lerp(float a, float b, float t) => a + (b - a) * t;

		/// <summary>
		/// The fractional part, x - floor(x): always in [0, 1), also for negative x.
		/// </summary>
		public static float Frac(this float x) => x - (float)Math.Floor(x);

		public static float Distance(float x1, float y1, float x2, float y2)
		{
			float dx = x2 - x1, dy = y2 - y1;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// Maximum exclusive.
		/// </summary>
		public static int RandomInt(int min, int max) => UnityEngine.Random.Range(min, max);

		public static float RandomFloat(float min, float max) => UnityEngine.Random.Range(min, max);

		/// <summary>
		/// A normal sample (Box-Muller).
		/// </summary>
		public static float RandomGaussian(float mean, float sigma)
		{
			float u1 = 1f - UnityEngine.Random.Range(0f, 1f) * 0.9999999f;
			float u2 = UnityEngine.Random.Range(0f, 1f);
			return mean + sigma * (float)(Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2));
		}

		/// <summary>
		/// The unit direction of an angle in radians, scaled by length.
		/// </summary>
		public static void GetDirectionForAngle(float angle, float length, out float x, out float y)
		{
			x = (float)Math.Cos(angle) * length;
			y = (float)Math.Sin(angle) * length;
		}

		public static float QuadraticBezierCurve(float p0, float control, float p1, float t)
		{
			float u = 1f - t;
			return u * u * p0 + 2f * u * t * control + t * t * p1;
		}

		/// <summary>
		/// A bump that is 0 at u = 0 and u = 1 and 1 at u = 0.5.
		/// </summary>
		public static float SmoothCurve(float u) => (float)Math.Sin(Math.PI * Math.Clamp(u, 0f, 1f));

		/// <summary>
		/// Smooth 1-D noise in [0, 1].
		/// </summary>
		public static float Noise(float x) => Mathf.PerlinNoise(x, 0.5f);

		/// <summary>
		/// Alternates every half period: true in the first half of each period of the clock.
		/// </summary>
		public static bool Blink(Clock clock, float period)
		{
			float time = clock != null ? clock.time : Time.time;
			return Frac(time / period) < 0.5f;
		}

		/// <summary>
		/// Looks a colour up in a LUT strip of N*N by N texels (x = blue * N + red, y = green),
		/// taking the nearest texel.
		/// </summary>
		public static Color32 LUTTransform(Color32 color, Texture2D lut)
		{
			int n = lut.height;
			int r = (color.r * (n - 1) + 127) / 255;
			int g = (color.g * (n - 1) + 127) / 255;
			int b = (color.b * (n - 1) + 127) / 255;
			Color32 result = lut.GetPixel(b * n + r, g);
			result.a = color.a;
			return result;
		}
	}
}
