using Lunar.Graphics;
using Lunar.Core;

using UnityEngine;

namespace Lunar.Sprites
{

    public abstract class SpriteFragment
    {
        /// The output layer, which determines which rendering target the sprite will 
        /// be sent to for final merging with the overall screen.
        public CanvasRenderLayerKind outputLayer;

        /// Write the fragment to the output buffer.
        /// \param buffer Target buffer to receive rendering data.
        /// \param camera Optional game camera, used to transform world to screen-space coordinates.
        ///               Further, the camera is also used for UI effects like shake etc.
        public abstract void Merge(SpriteBuffer buffer, GameCamera camera);

        /// Discard the fragment safely, which enables it to be re-used and therefore allocated.
        public virtual void Discard()
        {
        }

        /// Indicate if this fragment is valid and should be included for rendering
        public virtual bool isValid() { return true; }

        /// <summary>
        /// Scales pos about the origin, then rotates it by angle in radians.
        /// </summary>
        public static Vector2 TransformAround(Vector2 pos, float originX, float originY, float angle, float scale)
        {
            pos.x = (pos.x - originX) * scale;
            pos.y = (pos.y - originY) * scale;

            float c = Mathf.Cos(angle);
            float s = Mathf.Sin(angle);

            Vector2 result;
            result.x = originX + pos.x * c - pos.y * s;
            result.y = originY + pos.x * s + pos.y * c;
            return result;
        }
    }
}
