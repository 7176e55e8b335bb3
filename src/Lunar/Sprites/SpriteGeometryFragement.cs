using Lunar.Core;
using Lunar.Graphics;
using Lunar.Graphics.Palette;
using Lunar.Utils;


using UnityEngine;

namespace Lunar.Sprites
{
    /// <summary>
    /// Base for shapes made from thick line segments in a single palette.
    /// </summary>
    public abstract class SpriteGeometryFragement : SpriteFragment
    {
        public SpriteColorScheme palette;
        public float zlayer;
        public Lunar.Graphics.Palette.Layer paletteLayer;
        public CoordKind coordMode = CoordKind.World;
        public int thickness = 2;

        protected SpriteGeometryFragement()
        {
        }

        protected void DrawLine(SpriteBuffer buffer, GameCamera camera, float x1, float y1, float x2, float y2)
        {
            float dx = x2 - x1;
            float dy = y2 - y1;

            // Zero-length segments divide by zero here, which yields infinite or NaN direction
            // values.
            float rdist = 1f / MathUtils.Distance(x1, y1, x2, y2);

            float dirx = -dy * rdist;
            float diry = dx * rdist;

            // The division is done on integers, so thickness 3 gives a half-width of 1.
            float halfThick = (thickness / 2);

            // The four corners sit half the thickness on either side of each endpoint, along the
            // perpendicular.
            float p1x = x1 + (dirx * halfThick);
            float p1y = y1 + (diry * halfThick);

            float p2x = x1 - (dirx * halfThick);
            float p2y = y1 - (diry * halfThick);

            float p3x = x2 + (dirx * halfThick);
            float p3y = y2 + (diry * halfThick);

            float p4x = x2 - (dirx * halfThick);
            float p4y = y2 - (diry * halfThick);
        }
    }
}
