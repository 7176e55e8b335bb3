/*
 * Serves as the base for outline shapes that draw themselves as thick lines. DrawLine turns a
 * segment into a quad that is thickness pixels wide, loads the buffer's palette layer and four
 * channels from palette, clears any clip, and emits two triangles at depth -zlayer. Subclasses set
 * palette, zlayer and coordMode and call DrawLine from Merge.
 */
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Utils;


using UnityEngine;

namespace Lunar.Sprites
{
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

        /// <summary>
        /// The camera is dereferenced only in World mode; in other modes the inputs are taken as
        /// pixels already.
        /// </summary>
        protected void DrawLine(SpriteBuffer buffer, GameCamera camera, float x1, float y1, float x2, float y2)
        {
            // World coordinates become canvas pixels, 16 per unit relative to the camera.
            if (coordMode == CoordKind.World)
            {
                x1 = (x1 - camera.X) * 16f;
                y1 = (y1 - camera.Y) * 16f;
                x2 = (x2 - camera.X) * 16f;
                y2 = (y2 - camera.Y) * 16f;
            }

            float dx = x2 - x1;
            float dy = y2 - y1;

            // A zero-length segment has no direction: its corners all sit on the point.
            float rdist = (dx == 0 && dy == 0) ? 0f : 1f / MathUtils.Distance(x1, y1, x2, y2);

            // The unit normal (−dy, dx)/length pushes each end half the thickness to either side.
            // For (0,0)-(10,0) with thickness 2, the corners are (0,1), (0,−1), (10,1) and
            // (10,−1).
            float dirx = -dy * rdist;
            float diry = dx * rdist;

            float halfThick = (thickness / 2f);

            float p1x = x1 + (dirx * halfThick);
            float p1y = y1 + (diry * halfThick);

            float p2x = x1 - (dirx * halfThick);
            float p2y = y1 - (diry * halfThick);

            float p3x = x2 + (dirx * halfThick);
            float p3y = y2 + (diry * halfThick);

            float p4x = x2 - (dirx * halfThick);
            float p4y = y2 - (diry * halfThick);

            buffer.SetPalette(paletteLayer);
            buffer.SetChannel(0, palette.firstChannel.hue, palette.firstChannel.shade, palette.firstChannel.alpha);
            buffer.SetChannel(1, palette.secondChannel.hue, palette.secondChannel.shade, palette.secondChannel.alpha);
            buffer.SetChannel(2, palette.thirdChannel.hue, palette.thirdChannel.shade, palette.thirdChannel.alpha);
            buffer.SetChannel(3, palette.fourthChannel.hue, palette.fourthChannel.shade, palette.fourthChannel.alpha);
            buffer.BakeChannels();
            buffer.RemoveClip();

            // Solid quad: the full alpha mask (47 of 64) and no atlas texel.
            const float mask = 47f / 64f;
            float z = -zlayer;
            // The vertices go around the quad in the order p1, p3, p4, p2, so the two triangles
            // share the v0–v2 diagonal.
            int v0 = buffer.AddVertex(p1x, p1y, z, 0, 0, mask, 1, 1);
            int v1 = buffer.AddVertex(p3x, p3y, z, 0, 0, mask, 1, 1);
            int v2 = buffer.AddVertex(p4x, p4y, z, 0, 0, mask, 1, 1);
            int v3 = buffer.AddVertex(p2x, p2y, z, 0, 0, mask, 1, 1);
            buffer.AddTriangle(v2, v1, v0);
            buffer.AddTriangle(v0, v3, v2);
        }
    }
}
