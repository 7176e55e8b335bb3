using System;

namespace Lunar.Utils
{
	/// <summary>
	/// The easing curves of EasingType on t in [0, 1]: each group has an In curve, and Out, InOut
	/// and OutIn are built from it.
	/// </summary>
	public static class Tweening
	{
		public static float GetEase(float t, EasingType type)
		{
			// Linear, None and the endpoints 0 and 1 return t unchanged.
			if (type == EasingType.Linear || type == EasingType.None || t <= 0f || t >= 1f) return t;
			// From value 1 on, each group of four holds In, Out, InOut, OutIn in that order; value
			// 6 is group 1 (cubic), Out.
			int group = ((int)type - 1) / 4;
			switch (((int)type - 1) % 4)
			{
				case 0: return In(group, t);
				case 1: return 1f - In(group, 1f - t);
				case 2: return t < 0.5f ? In(group, t * 2f) * 0.5f : 1f - In(group, 2f - t * 2f) * 0.5f;
				default: return t < 0.5f ? (1f - In(group, 1f - t * 2f)) * 0.5f : 0.5f + In(group, t * 2f - 1f) * 0.5f;
			}
		}

		private static float In(int group, float t)
		{
			switch (group)
			{
				case 0: return t * t;
				case 1: return t * t * t;
				case 2: return t * t * t * t;
				case 3: return 1f - MathF.Cos(t * MathF.PI * 0.5f);
				case 4: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
				case 5: return 1f - MathF.Sqrt(1f - t * t);
				case 6: return t <= 0f || t >= 1f ? t : -MathF.Pow(2f, 10f * (t - 1f)) * MathF.Sin((t - 1.075f) * 2f * MathF.PI / 0.3f);
				// Back: 1.70158 sets the overshoot, 2.70158 is that plus one.
				case 7: return t * t * (2.70158f * t - 1.70158f);
				default: return 1f - BounceOut(1f - t);
			}
		}

		private static float BounceOut(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
			if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
			return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		}
	}
}
