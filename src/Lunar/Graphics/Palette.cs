using Lunar.Sprites;
using Lunar.Utils;
using UnityEngine;

namespace Lunar.Graphics
{
	/// <summary>
	/// We use a constant palette size, so that we don't have to deal with issues related to copying palettes from image only to find out they are larger/smaller in size.
	/// A palette has 8 shades and 16 hues: 128 colors total. In addition to this, we can support dynamic modification of the LUT, adding color filters, etc.
	/// Very fast and efficient rendering.
	/// </summary>
	public class Palette
	{
		public struct Entry // Used to access a specific palette entry in a uniform sense
		{
			public Hue hue;
			public byte shade;

			public Entry(Hue hue, byte shade)
			{
				this.hue = hue;
				this.shade = shade;
			}
		}

		public enum Layer // Used as an abstraction to identify a palette in a uniform sense
		{
			A,
			B,
			C,
			D
		}

		/// <summary>
		/// Entries are stored at hue * 8 + shade, 128 in all.
		/// </summary>
		public const int ShadeCount = 8; // Each hue can have up to 8 shades overall (including the skipped dark/bright ones)
		public const int HueCount = 16; // Palette sheet can have up to 16 standard hues.

		public const byte DarkestShade = 0;
		public const byte MediumShade = 4;
		public const byte BrightestShade = 7;

		/// <summary>
		/// Incremented on every update even when the colours come out the same, so compare it only
		/// for inequality.
		/// </summary>
		int _hash; // If hash changes, we know for sure the palette has changed. We don't have to do a costly color comparison.

		protected Color32[] _baseColors;
		protected Color32[] _currentColors;

		private EaseValue _saturation;
		private EaseValue _contrast;
		private EaseValue _brightness;
		private EaseValue _hueShift;

		private EaseValue _overlayStrength;
		private Color32 _overlayColor;

		private Texture2D _LUT;

		private Clock _clock;

		private bool _needsUpdate; // True when any of the above values changed, before the next update. If this is false, we can skip our update and reuse the data from the previous frame.

		public Palette(Clock clock)
		{
			_clock = clock;
			// The clock must be set first, since Reset creates the eases from it.
			Reset();

			// Set up the base palette, parent instances can copy this palette and make changes to it individually.

			_baseColors = new Color32[ShadeCount * HueCount];
			_currentColors = new Color32[_baseColors.Length];

			var darkestColor = (Color)new Color32(59, 41, 59, 255);
			var brightestColor = (Color)new Color32(254, 247, 216, 255);

			// Hues outside Gray..Beige keep default entries of (0, 0, 0, 0).
			for (int i = ((int)(Hue.Gray)); i <= (int)(Hue.Beige); i++)
			{
				var hue = (Hue)i;
				var targetMidColor = (Color)GetBaseMidColorForHue(hue);

				// Shades 0..2 blend from the darkest colour at 0, 1/3 and 2/3; shade 3 is the mid
				// colour; shades 4..7 blend toward the brightest at 1/4 to 1, so shade 7 equals
				// it.
				for (int n = 0; n < 3; n++)
				{
					float k = n / 3f;
					var srcColor = Color.Lerp(darkestColor, targetMidColor, k);
					SetShade(hue, n, srcColor);
				}
				SetShade(hue, 3, targetMidColor);

				for (int n = 4; n < 8; n++)
				{
					float k = (n - 3) / 4.0f;
					var srcColor = Color.Lerp(targetMidColor, brightestColor, k);
					SetShade(hue, n, srcColor);
				}
			}

			RequestUpdate();
		}

		/// <summary>
		/// Create shades from RAMP-ed palette.
		/// Expected: 8x16 pixels
		/// </summary>
		/// <param name="textureName"></param>
		/// <param name="clock"></param>
		public Palette(string textureName, Clock clock)
		{
			_clock = clock;
			Reset();
			LoadFromTexture(textureName);
		}

		// Copy from another palette, should be memory safe
		public Palette(Palette other)
		{
			_clock = other._clock;
			Reset();

			// Colors are the other palette's adjusted colours, so its brightness, hue shift, LUT
			// and overlay become this palette's base. Its adjustment settings are not copied;
			// Reset left them at defaults.
			var otherBaseColors = other.Colors;
			_baseColors = new Color32[otherBaseColors.Length];
			for (int n = 0; n < otherBaseColors.Length; n++)
				_baseColors[n] = otherBaseColors[n];

			_currentColors = new Color32[otherBaseColors.Length];

			RequestUpdate();
		}

		public int Hash
		{
			get
			{
				TryUpdate();
				return _hash;
			}
		}

		public EaseValue Saturation
		{
			get
			{
				return _saturation;
			}
		}

		public EaseValue Contrast
		{
			get
			{
				return _contrast;
			}
		}

		public EaseValue Brightness
		{
			get
			{
				return _brightness;
			}
		}

		public EaseValue HueShift
		{
			get
			{
				return _hueShift;
			}
		}

		public EaseValue OverlayStrength
		{
			get
			{
				return _overlayStrength;
			}
		}

		public Color32 OverlayColor
		{
			get
			{
				return _overlayColor;
			}

			set
			{
				// Color32.Equals compares all four channels; an unchanged value skips the update.
				if (_overlayColor.Equals(value))
					return;

				_overlayColor = value;
				RequestUpdate();
			}
		}

		public Color32[] Colors
		{
			get
			{
				TryUpdate();
				return _currentColors;
			}
		}

		private Color32 GetBaseMidColorForHue(Hue hue)
		{
			switch (hue)
			{
				case Hue.Gray: return new Color32(115, 124, 118, 255);
				case Hue.Brown: return new Color32(133, 61, 69, 255);
				case Hue.Red: return new Color32(215, 55, 55, 255);
				case Hue.Pink: return new Color32(182, 51, 76, 255);
				case Hue.Lime: return new Color32(136, 121, 51, 255);
				case Hue.Green: return new Color32(100, 108, 40, 255);
				case Hue.Cyan: return new Color32(53, 136, 124, 255);
				case Hue.Blue: return new Color32(94, 139, 195, 255);
				case Hue.Purple: return new Color32(128, 60, 145, 255);
				case Hue.Beige: return new Color32(211, 142, 142, 255);
			}
			return Color.black;
		}

		private void ResetEase(ref EaseValue target, float value)
		{
			// The first call creates the ease with a callback that marks the palette dirty; later
			// calls reuse it, so the callback is kept.
			if (target == null)
			{
				// Auto update
				target = new EaseValue(_clock, value, () =>
				{
					RequestUpdate();
				});
			}
			else
			{
				target.SetValue(value);
			}
		}

		public void Reset()
		{
			ResetEase(ref _brightness, 1.0f);
			ResetEase(ref _contrast, 1.0f);
			ResetEase(ref _saturation, 1.0f);
			ResetEase(ref _overlayStrength, 0f);
			ResetEase(ref _hueShift, 0f);
			// Red at overlay strength 0, so no visible tint.
			OverlayColor = Color.red;
		}

		public Color32 GetShade(Hue hue, int index)
		{
			if (index >= ShadeCount)
				index = ShadeCount - 1;
			else if (index < 0)
				index = 0;

			int typeIndex = ((int)hue);
			if (typeIndex < 0)
				typeIndex = 0;
			else if (typeIndex > HueCount - 1)
				typeIndex = HueCount - 1;

			return _baseColors[typeIndex * ShadeCount + index];
		}

		public void SetShade(Hue hue, int index, Color32 value)
		{
			if (index >= ShadeCount)
				index = ShadeCount - 1;
			else if (index < 0)
				index = 0;

			int typeIndex = ((int)hue);
			if (typeIndex < 0)
				typeIndex = 0;
			else if (typeIndex > HueCount - 1)
				typeIndex = HueCount - 1;

			int id = typeIndex * ShadeCount + index;
			
			var cur = _baseColors[id];

			// Alpha is ignored: a change only in alpha is not stored.
			if (cur.r == value.r && cur.g == value.g && cur.b == value.b)
				return;
			_baseColors[id] = value;

			// Our color palette is dirty, and later we want to update our LUT so that the new color is visible.
			_needsUpdate = true;
		}

		/// <summary>
		/// Contrast blends from mid grey. Color.Lerp clamps its factor to 0..1, so saturation and
		/// contrast above 1 act as 1 and below 0 as 0. Brightness is an unclamped multiplier, e.g.
		/// 1.5 turns 0.8 into 1.2.
		/// </summary>
		private Color AdjustColor(Color color)
		{
			var greyColor = ColorUtils.GetGreyscaleColor(0.5f, 1.0f);

			float targetBrightness = _brightness.Value;
			var brightenColor = new Color(color.r * targetBrightness, color.g * targetBrightness, color.b * targetBrightness, color.a);

			var greyScaleValue = ColorUtils.GetGreyScaleValue(brightenColor);
			var newGreyColor = ColorUtils.GetGreyscaleColor(greyScaleValue, 1.0f);
			var saturatedColor = Color.Lerp(newGreyColor, brightenColor, _saturation.Value);

			var targetContrast = _contrast.Value;
			return Color.Lerp(greyColor, saturatedColor, targetContrast);
		}

		public static sbyte CalculateShadeDifference(byte shade, byte otherShade = MediumShade)
		{
			// E.g. against the medium shade, shade 7 gives 3 and shade 0 gives -4.
			return (sbyte)(shade - otherShade);
		}

		// This is called when we need to update a palette.
		private void Update()
		{
			_needsUpdate = false;

			_hash++;

			float ofs = _hueShift.Value;

			var baseColors = _baseColors;
			var currentColors = _currentColors;

			for (int n = 0; n < baseColors.Length; n++)
			{
				Color32 baseColor = baseColors[n];

				// Hue shift
				if (ofs != 0)
				{
					var hslColor = ColorHSL.FromRGBA(baseColor);
					hslColor.h += ofs;
					baseColor = ColorHSL.ToRGBA(hslColor);
				}

				// Color brightness/saturation/contrast adjustment
				Color adjusted = AdjustColor(baseColor);

				// LUT adjustment
				Color32 lutAdjusted = ((Color32)adjusted);
				// The Color32 cast above clamps each channel to 0..255, so brightness overshoot
				// saturates before the LUT. A null LUT leaves colours as they are.
				if (_LUT != null)
					lutAdjusted = MathUtils.LUTTransform(lutAdjusted, _LUT);

				// Pass to the shader
				Color32 final = Color.Lerp(lutAdjusted, _overlayColor, _overlayStrength.Value);

				// Overlay strength 0 keeps the LUT result and 1 gives the overlay colour, alpha
				// included.
				currentColors[n] = final;
			}
		}

		public void RequestUpdate()
		{
			_needsUpdate = true;
		}

		protected void TryUpdate()
		{
			// Eases advance only when read: a running transition marks the palette dirty through
			// its change callback.
			_saturation.GetValue();
			_contrast.GetValue();
			_brightness.GetValue();
			_hueShift.GetValue();
			_overlayStrength.GetValue();

			if (_needsUpdate)
				Update();
		}

		public void Copy(Palette otherPalette)
		{
			// Copies the other palette's unadjusted base colours; both arrays must be the same
			// length.
			for (int n = 0; n < _baseColors.Length; n++)
			{
				_baseColors[n] = otherPalette._baseColors[n];
			}
			RequestUpdate();
		}

		public void Copy(Color32[] destColors, int offset)
		{
			// Writes adjusted colours; destColors needs room for this palette's full length after
			// offset.
			TryUpdate();

			for (int n = 0; n < _baseColors.Length; n++)
			{
				destColors[offset] = _currentColors[n];
				offset++;
			}
		}

		public void LoadFromTexture(string sourceTexture)
		{
			Texture2D tex = Resources.Load<Texture2D>(sourceTexture);
			LoadFromTexture(tex);
		}

		public void LoadFromTexture(Texture2D tex)
		{
			// GetPixels32 returns rows bottom-up. Each row of 8 is one hue's shades, and flipping
			// the row makes the top row hue 0: pixel 0 lands at index 120. Expects 8 pixels per
			// row and 128 in all; any other total throws IndexOutOfRangeException.
			var baseColors = tex.GetPixels32();
			_baseColors = new Color32[baseColors.Length];
			for (int i = 0; i < baseColors.Length; i++)
			{
				// Pixel format = 8 (shades) x 16 (different hues)
				int shade = i % ShadeCount;
				int hue = i / ShadeCount;
				hue = HueCount - 1 - hue;

				int n = shade + hue * ShadeCount;
				_baseColors[n] = baseColors[i];
			}

			_currentColors = new Color32[_baseColors.Length];
			RequestUpdate();
		}

		public void LoadLUT(string lutTexture)
		{
			Texture2D lut = Resources.Load<Texture2D>(lutTexture);
			LoadLUT(lut);
		}

		public void LoadLUT(Texture2D lutTex)
		{
			// Applied after the brightness, saturation and contrast step on the next update; null
			// removes it.
			_LUT = lutTex;

			RequestUpdate();
		}
	}
}
