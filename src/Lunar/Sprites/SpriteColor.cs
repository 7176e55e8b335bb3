/*
 * Holds one palette channel's colour: a hue, a signed shade offset and an alpha, with value
 * equality over all three and a Reset back to no hue, shade 0 and full alpha.
 */
using Lunar.Utils;
using UnityEngine;

namespace Lunar.Sprites {
    /// Sprite color data.
    [System.Serializable]
    public struct SpriteColor {

        /// Color data.
        /// \see Hue for more information.
        public Hue hue;

        /// Color shading.
        public sbyte shade;

        /// Sprite alpha.
        public float alpha;

        public SpriteColor(Hue hue, sbyte shade=0, float alpha=1f) {
            this.hue = hue;
            this.shade = shade;
            this.alpha = alpha;
        }

        /// <summary>
        /// The unboxing cast needs obj to be a SpriteColor, and alpha is compared as an exact
        /// float.
        /// </summary>
        public override bool Equals(object obj)
        {
            SpriteColor color = (SpriteColor)obj;
            return color.hue == this.hue && color.shade == this.shade && color.alpha == this.alpha;
        }

        public override int GetHashCode()
        {
            return this.hue.GetHashCode() ^ this.shade.GetHashCode() ^ this.alpha.GetHashCode();
        }

        public void Reset() {
            this.hue = Hue.None;
            this.shade = 0;
            this.alpha = 1f;
        }
    }
}
