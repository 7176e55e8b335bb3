/*
 * Represents one palette-indexed sprite pixel as a hue, a shade step and an opacity flag, and
 * converts or compares pixels through a mask that selects which of these parts count.
 */
using UnityEngine;
using Lunar.Utils;
using Lunar.Graphics;

namespace Lunar.Sprites
{
    public struct SpritePixel
    {
        public Hue hue;
        public byte shade;
        public byte mask;
        public bool opaque;
        
        public static SpritePixel FromHue(Hue hue, int shade, bool opaque = true)
        {
            // Shade is clamped to 0..6, so 9 becomes 6 and -2 becomes 0.
            if (shade < 0) shade = 0;
            else if (shade > 6) shade = 6;
            return new SpritePixel() { opaque = opaque, hue = hue, shade = (byte)shade };
        }

		public static Color ToColor(SpritePixel pixel, Palette palette, SpritePixelMask mask)
		{
			var h = pixel.hue;
			var s = pixel.shade;

			switch (mask)
			{
                // The Shade mask shows brightness only by forcing gray, the Hue mask shows colour
                // only at a fixed shade 4, and other masks use the pixel as it is.
                case SpritePixelMask.Shade:
                    h = Hue.Gray;
                    break;

                case SpritePixelMask.Hue:
                    s = 4;
                    break;

				case SpritePixelMask.Alpha:
					return pixel.opaque ? Color.white : Color.black;
			}

			return palette.GetShade(h, s);
		}

		public static bool Compare(SpritePixel a, SpritePixel b, SpritePixelMask mask)
		{

			switch (mask)
			{
				case SpritePixelMask.Hue:
					return ((a.hue == b.hue) && (a.opaque == b.opaque));

				case SpritePixelMask.Shade:
					return ((a.shade == b.shade) && (a.opaque == b.opaque));

				case SpritePixelMask.Alpha:
					return (a.opaque == b.opaque);

			}

			// Masks not listed compare all three parts; the mask byte field never takes part.
			return ((a.hue == b.hue) && (a.shade == b.shade) && (a.opaque == b.opaque));

		}


        public static SpritePixel Transparent { get { return SpritePixel.FromHue(Hue.Gray, 0, false); } }


    }
}
