/*
 * Draws a circle outline as a closed 32-sided polygon by walking around the centre and passing
 * each chord to the inherited DrawLine as one thick segment.
 */
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Utils;
using UnityEngine;

namespace Lunar.Sprites
{
    public class SpriteCircle : SpriteGeometryFragement
    {
        public float x;
        public float y;
        public float radius;

        public SpriteCircle(float x, float y, float radius, Hue hue, float zlayer = 0, CoordKind coordMode = CoordKind.World)
        {
            this.x = x;
            this.y = y;
            this.radius = radius;
            this.zlayer = zlayer;
            this.coordMode = coordMode;
            this.palette = SpriteColorScheme.Colorize(hue, 0);
        }

        /// <summary>
        /// Starts at angle 0, the point (1,0). Each step keeps the previous point and computes the
        /// next at i/32 of a full turn, so i=1 gives t≈0.196 rad. The last step lands on 2π, which
        /// closes the loop back on the start point.
        /// </summary>
        public override void Merge(SpriteBuffer buffer, GameCamera camera)
        {
            int split = 32;

            float curX = 1f;
            float curY = 0f;

            for (int i = 1; i <= split; ++i)
            {
                float t = ((float)i / (float)split) * Mathf.PI * 2.0f;

                float p1x = x + curX * radius;
                float p1y = y + curY * radius;

                curX = Mathf.Cos(t);
                curY = Mathf.Sin(t);

                float p2x = x + curX * radius;
                float p2y = y + curY * radius;

                DrawLine(buffer, camera, p1x, p1y, p2x, p2y);
            }
        }
    }
}
