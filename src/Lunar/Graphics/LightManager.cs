using Lunar.Core;
using Lunar.Sprites;
using UnityEngine;
using Lunar.Utils;
using System;


namespace Lunar.Graphics
{
	/// <summary>
	/// LightManager handles adding lights to the scene, and makes it possible to tint the global palette.
	/// PaletteTinting only applies to objects that are derived from the Sprite object. This also makes it possible to overlay a color onto the whole screen, or accenting shadows or bright areas on sprites.
	/// </summary>
	public class LightManager
	{
		private Clock _clock;

		public const int MaxLights = 4;

		private float _sunIntensity;
		public float sunAngle = 0.5f;
		public Color sunColor = Color.white;

		public float sunIntensity
		{
			get
			{
				return _sunIntensity;
			}
			set
			{
				_sunIntensity = value;
			}
		}

		public Palette GetPalette(Palette.Layer layer)
		{
			// Layers A..D map to slots 0..3; anything else gives null. Slots stay null until the
			// palette texture or background colour is first read.
			int index = (int)layer;
			if (index < 0 || index >= MaxPalettes)
				return null;
			return _palettes[index];
		}

		public const int MaxPalettes = 4;
		private Palette[] _palettes = new Palette[MaxPalettes]; // First palette is master. The rest are optional.
		private int[] _hashes = new int[MaxPalettes];

		private Texture2D _paletteTex;
		private Color32[] _colorCache;

		public LightManager(Clock clock)
		{
			_clock = clock;
		}


		public Texture2D PaletteTexture
		{
			get
			{
				if (_paletteTex == null)
					LoadBasePalette();
				UpdatePalette();
				return _paletteTex;
			}
		}

		public Color32 BackgroundColor
		{
			get
			{
				if (_paletteTex == null)
					LoadBasePalette();
				UpdatePalette();
				// The master palette's first colour after all adjustments.
				return _palettes[0].Colors[0];
			}
		}

		private void LoadBasePalette()
		{
			_palettes[0] = new Palette("Textures/game_palette", _clock); // Base palette
			// The rest are cloned from the first palette. Interactive, redirectable objects can override these secondary palettes.
			for (int i = 1; i < MaxPalettes; i++)
				_palettes[i] = new Palette(_palettes[0]);

		}

		private void UpdatePalette()
		{
			if (_paletteTex == null)
			{
				// 8 texels wide and 64 tall: palette i occupies rows i*16 to i*16+15.
				_paletteTex = new Texture2D(Palette.ShadeCount, Palette.HueCount * MaxPalettes, TextureFormat.ARGB32, false);
				_paletteTex.anisoLevel = 0;
				_paletteTex.wrapMode = TextureWrapMode.Clamp;
				_paletteTex.filterMode = FilterMode.Point; // Per pixel or bilinear filtering

				_colorCache = new Color32[_paletteTex.width * _paletteTex.height];
			}

			bool needsUpdate = false;
			for (int i = 0; i < MaxPalettes; i++)
			{
				if (_palettes[i] == null)
					continue;

				// Reading Hash runs any pending palette update, which bumps the hash and so
				// triggers the upload below.
				if (_hashes[i] != _palettes[i].Hash)
					needsUpdate = true;
			}

			if (!needsUpdate)
				return;

			// Write all palettes to this long texture
			int step = Palette.ShadeCount * Palette.HueCount; // Each palette takes up 128 entries.

			for (int pic = 0; pic < MaxPalettes; pic++)
			{
				int offset = pic * step;
				if (_palettes[pic] != null)
				{
					_hashes[pic] = _palettes[pic].Hash;
					_palettes[pic].Copy(_colorCache, offset);
				}
				else
				{
					// Copies the master's entries written at offset 0 by the first pass, so this
					// relies on slot 0 being filled and handled first.
					var baseColors = _palettes[0].Colors;
					for (int n = 0; n < baseColors.Length; n++)
					{
						var baseColor = _colorCache[n];
						_colorCache[offset + n] = baseColor;
					}
				}
			}

			_paletteTex.SetPixels32(_colorCache);
			_paletteTex.Apply();
		}

		public void ForEachPalette(Action<Palette> iterator)
		{
			for (int i = 0; i < MaxPalettes; i++)
				iterator(GetPalette((Palette.Layer)i));
		}

		public void ResetPalettes()
		{
			// Throws NullReferenceException if called before the palettes are loaded.
			ForEachPalette(palette => palette.Reset());
		}
	}
}
