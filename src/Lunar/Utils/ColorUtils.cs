/*
 * Greyscale helpers: one gives a colour with three equal channels, the other a colour's weighted
 * luminance, where pure green gives 0.587.
 */
using UnityEngine;

namespace Lunar.Utils
{
	public static class ColorUtils
	{
		public static Color GetGreyscaleColor(float value, float alpha) => new Color(value, value, value, alpha);

		/// <summary>
		/// Luminance (Rec. 601 weights).
		/// </summary>
		public static float GetGreyScaleValue(Color color) => color.r * 0.299f + color.g * 0.587f + color.b * 0.114f;
	}
}
