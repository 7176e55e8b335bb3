/*
 * Draws one straight, thick segment between two stored endpoints, coloured from a single hue. Each
 * Merge makes one DrawLine call, in world or screen coordinates as coordMode selects.
 */
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Utils;

namespace Lunar.Sprites
{
    public class SpriteLine : SpriteGeometryFragement
    {
        public float x1;
        public float y1;
        public float x2;
        public float y2;

        public SpriteLine(float x1, float y1, float x2, float y2, Hue hue, float zlayer = 0, CoordKind coordMode = CoordKind.World)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.zlayer = zlayer;
            this.coordMode = coordMode;
            this.palette = SpriteColorScheme.Colorize(hue, 0);
        }

        public override void Merge(SpriteBuffer buffer, GameCamera camera)
        {
            DrawLine(buffer, camera, x1, y1, x2, y2);
        }
    }
}
