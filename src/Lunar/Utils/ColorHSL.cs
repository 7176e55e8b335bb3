/*
 * Converts between 8-bit RGBA and HSL with each part in 0..1. FromRGBA derives lightness,
 * saturation and hue from the largest and smallest channel. ToRGBA wraps the hue and rebuilds red,
 * green and blue with Channel at hue offsets of +1/3, 0 and -1/3.
 */
using System;
using UnityEngine;

namespace Lunar.Utils
{
	/// <summary>
	/// A colour as hue, saturation, lightness and alpha, each 0..1. The hue wraps around, so a
	/// hue shifted past 1 starts again at 0.
	/// </summary>
	public struct ColorHSL
	{
		public float h, s, l, a;

		public static ColorHSL FromRGBA(Color32 color)
		{
			float r = color.r / 255f, g = color.g / 255f, b = color.b / 255f;
			float max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
			var result = new ColorHSL { l = (max + min) * 0.5f, a = color.a / 255f };
			float d = max - min;
			// Grey, with all channels equal, keeps hue and saturation at 0.
			if (d <= 0f) return result;
			result.s = result.l > 0.5f ? d / (2f - max - min) : d / (max + min);
			// For magenta (1, 0, 1), max is r and g < b, so h = (0 - 1) / 1 + 6 = 5, which becomes
			// 5/6 after the division.
			if (max == r) result.h = (g - b) / d + (g < b ? 6f : 0f);
			else if (max == g) result.h = (b - r) / d + 2f;
			else result.h = (r - g) / d + 4f;
			result.h /= 6f;
			return result;
		}

		public static Color32 ToRGBA(ColorHSL color)
		{
			float h = color.h - (float)Math.Floor(color.h);
			float q = color.l < 0.5f ? color.l * (1f + color.s) : color.l + color.s - color.l * color.s;
			float p = 2f * color.l - q;
			return new Color32(ToByte(Channel(p, q, h + 1f / 3f)), ToByte(Channel(p, q, h)), ToByte(Channel(p, q, h - 1f / 3f)), ToByte(color.a));
		}

		private static float Channel(float p, float q, float t)
		{
			if (t < 0f) t += 1f;
			if (t > 1f) t -= 1f;
			if (t < 1f / 6f) return p + (q - p) * 6f * t;
			if (t < 0.5f) return q;
			if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
			return p;
		}

		private static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
	}
}
