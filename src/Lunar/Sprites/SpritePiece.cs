/*
 * Provides a pooled, reusable sprite quad. Allocate takes a piece from a static free list or makes
 * a new one, Reset restores defaults, SetFrame selects the image and caches its atlas area, and
 * Discard returns the piece to the list. Merge turns the frame, offsets, alignment, flips, zoom,
 * rotation and clip settings into four vertices with per-corner depth and UVs, sets the palette
 * channels, and adds two triangles to the buffer. In world mode, Merge rescales the offset and
 * pivot fields in place and undoes that before each later return.
 */
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Sprites
{
    public class SpritePiece : SpriteFragment
    {
        /// <summary>
        /// Free list of discarded pieces, shared by all instances; the initial capacity only
        /// presizes it.
        /// </summary>
        private static List<SpritePiece> _pieces = new List<SpritePiece>(1024);
        
        public SpriteFrame frame;
        private bool _discarded;

        public SpriteColorScheme palette = new SpriteColorScheme();
        public float offsetX;
        public float offsetY;
        public float offsetZ;
        private sbyte _shade;
        public float alpha;
        public float time;
        public float zoom;
        public CoordKind coordMode;
        public Lunar.Graphics.Palette.Layer paletteLayer;
        public SpriteAlignHorizontal alignX;
        public SpriteAlignVertical alignY;
        public float rotation;
        public float scale;
        public float pivotX, pivotY;
        public bool clip;
        public int clip_x1;
        public int clip_y1;
        public int clip_x2;
        public int clip_y2;
        public SpriteOrientation orientation;
        public float orderLayer;
        public int[] heights;
        public bool flipHorizontal;
        public bool flipVertical;
        public bool edgeFlip;
        public bool marked;
        public int alphaMask;
        private SpriteAtlasArea _area;

        /// <summary>
        /// Per-piece scratch arrays that every Merge reuses for the four corner positions and
        /// depths.
        /// </summary>
        Vector2[] vert = new Vector2[4];
        float[] zb = new float[4];

        private SpritePiece()
        {
            this.heights = new int[4];
        }

        /// Allocate a new piece of data.
        public static SpritePiece Allocate() {
            SpritePiece result;

            if (_pieces.Count > 0) {
                result = _pieces[0];
                _pieces.RemoveAt(0);
            }
            else {
                result = new SpritePiece();
            }

            result.Reset();
            return result;
        }

        public sbyte shade {
            get {
                return this._shade;
            }
            set {
                this._shade = value;
            }
        }

        /// <summary>
        /// A null frame is logged and otherwise ignored, leaving the previous frame and area in
        /// place.
        /// </summary>
        public void SetFrame(SpriteFrame frame) {
            if (frame == null) {
                Debug.LogError("Invalid null frame for sprite");
                return;
            }

            this.frame = frame;

            this._area = SpriteBank.Instance.GetAreaForFrame(frame);
        }

        /// <summary>
        /// The flag makes repeated Discard calls add the piece to the pool only once. Reset clears
        /// the flag when the piece is allocated again.
        /// </summary>
        public override void Discard() {
            if (this._discarded) return;
            this._discarded = true;
            SpritePiece._pieces.Add(this);
        }
        
        public void Tint(Hue hue) {
            this.palette.firstChannel.hue = hue;
            this.palette.secondChannel.hue = hue;
            this.palette.thirdChannel.hue = hue;
            this.palette.fourthChannel.hue = hue;
        }

        public override bool isValid()
        {
            return this.frame != null && !this._discarded;
        }

        /// <summary>
        /// Pivot, clip bounds, time and marked are not touched here and keep their values from the
        /// piece's previous use. The defaults put the piece in screen coordinates, aligned left and
        /// bottom, with mask 47 and full alpha.
        /// </summary>
        public void Reset() {
            this.frame = null;
            this._discarded = false;
            for (int i = 0; i < heights.Length; ++i) heights[i] = 0;
            this.outputLayer = CanvasRenderLayerKind.Color;
            this.offsetX = 0.0f;
            this.offsetY = 0.0f;
            this.offsetZ = 0.0f;
            this.alignX = SpriteAlignHorizontal.Left;
            this.alignY = SpriteAlignVertical.Bottom;
            this.coordMode = CoordKind.Screen;
            this.orientation = SpriteOrientation.Horizontal;
            alphaMask = 47;
            this.alpha = 1f;
            orderLayer = 0f;
            this.paletteLayer = Lunar.Graphics.Palette.Layer.A;
            this._shade = 0;
            this.zoom = 1f;
            this.rotation = 0;
            this.scale = 1.0f;
            this.clip = false;
            this.flipHorizontal = false;
            this.flipVertical = false;
            this.edgeFlip = false;
            this.palette.firstChannel.Reset();
            this.palette.secondChannel.Reset();
            this.palette.thirdChannel.Reset();
            this.palette.fourthChannel.Reset();
            this.palette.secondChannel.shade = 0;
            this.palette.thirdChannel.shade = 0;
            this.palette.fourthChannel.shade = 0;                                    
        }

        public override void Merge(SpriteBuffer buffer, GameCamera camera)
        {            
            // Masks outside 0–47 skip drawing entirely, before any field is modified.
            if (alphaMask > 47 || alphaMask < 0) {
                return;
            }

            SpriteFrame frame = this.frame;
            SpriteObject obj = frame.Tile.Layer.Object;
            SpriteTile tile = frame.Tile;

            // World coordinates become screen pixels, 16 per unit relative to the camera. The
            // fields themselves are modified here and restored at the end, and by the clip
            // rejection below.
            if (this.coordMode == CoordKind.World) {                                
                this.offsetX -= camera.X;
                this.offsetY -= camera.Y;
                this.offsetX *= 16f;
                this.offsetY *= 16f;
                this.offsetZ *= 16f;
                this.pivotX -= camera.X;
                this.pivotY -= camera.Y;
                this.pivotX *= 16f;
                this.pivotY *= 16f;
            }

            // Example: zoom 2, frame width 8 and xofs 3 give x1 = 6 and x2 = 22.
            int width = (int)(this.zoom * frame.Width);
            int height = (int)(this.zoom * frame.Height);

            int x1 = (int)(frame.xofs * this.zoom);
            int y1 = (int)(frame.yofs * this.zoom);
            int x2 = x1 + width;
            int y2 = y1 + height;

            // UVs
            float u1 = this._area.U1;
            float v1 = this._area.V1;
            float u2 = this._area.U2;
            float v2 = this._area.V2;

            // Flip the y-coords, cos Unity's Y-axis is upside down.
            y1 = tile.Height - y1;
            // With tile height 16, yofs 0, frame height 8 and zoom 1, y1 becomes 16 and y2 becomes
            // 8, so y1 is the upper edge.
            y2 = tile.Height - y2;

            // Mirrors x inside the tile width; with width 16, the span 6..22 becomes 10..-6.
            if (this.flipHorizontal) {
                x1 = tile.Width - x1;
                x2 = tile.Width - x2;
            }

            // Applying the same mirror a second time returns y1 and y2 to their unflipped values.
            if (this.flipVertical) {
                y1 = tile.Height - y1;
                y2 = tile.Height - y2;
            }

            // Add offsets
            x1 = (int)(x1 + this.offsetX);
            x2 = (int)(x2 + this.offsetX);

            y1 = (int)(y1 + this.offsetY);
            y2 = (int)(y2 + this.offsetY);

            // Check alignment
            switch (this.alignX) {
                // Center shifts by half the tile size using integer division, and Right and Top
                // shift by the full size. Left and Bottom need no shift.
                case SpriteAlignHorizontal.Center: { int half = tile.Width / 2; x1 -= half; x2 -= half; } break;
                case SpriteAlignHorizontal.Right: { x1 -= tile.Width; x2 -= tile.Width; } break;
                default: break;
            }

            switch (this.alignY) {
                case SpriteAlignVertical.Center: { int half = tile.Height / 2; y1 -= half; y2 -= half; } break;
                case SpriteAlignVertical.Top: { y1 -= tile.Height; y2 -= tile.Height; } break;
                default: break;
            }

            // Biases depth by orderLayer in quarter steps. Upright world sprites add tile height
            // minus frame height and yofs; a tile 16 high with a frame 8 high at yofs 0 adds 8.
            float layer = this.orderLayer * 0.25f;

            if (this.coordMode == CoordKind.World && this.orientation == SpriteOrientation.Vertical) {
                layer += tile.Height - (frame.Height + frame.yofs);
            }

            float z1, z2;

            // Screen pieces have a flat depth of zero. World pieces take depth from their y edges,
            // and vertical ones use y2 for both, so the whole quad shares one depth.
            if (this.coordMode == CoordKind.Screen) {
                z2 = 0;
                z1 = 0;
            }
            else {
                z2 = y2;
                z1 = (this.orientation == SpriteOrientation.Vertical) ? z2 : y1;
            }

            // This is applied after depth is chosen, so offsetZ moves the quad vertically on
            // screen without changing its depth.
            int offsets = (int)this.offsetZ;
            y1 += offsets;
            y2 += offsets;

            // The mask index is stored in 1/64 steps, and right-hand vertices get one step more;
            // 47 gives 0.734 on the left and 0.75 on the right.
            const float maskShiftPrecision = 1f / 64f;
            var mask = this.alphaMask * maskShiftPrecision;
            var maskU2 = mask + maskShiftPrecision;
            float alpChanA = 1.0f;
            float alpChanB = 0.0f;
            // Layer alpha is capped at 1 but not raised from below.
            float alpLayer = this.alpha <= 1f ? this.alpha : 1f;

            // Reject or crop any rectangles by the clip bounds.
            if (this.clip) {
                int xmin = this.clip_x1;
                int xmax = this.clip_x2;
                int ymin = this.clip_y1;
                int ymax = this.clip_y2;

                int miny = MathUtils.Min(y1, y2);
                int maxy = MathUtils.Max(y1, y2);

                if (x1 > xmax 
                    || x2 < xmin
                    || miny > ymax
                    || maxy < ymin)
                {
                    // This return skips the restore at the end of Merge, so the world-mode
                    // conversion is undone here.
                    if (coordMode == CoordKind.World) {
                        offsetX = offsetX / 16f + camera.X;
                        offsetY = offsetY / 16f + camera.Y;
                        offsetZ /= 16f;
                        pivotX = pivotX / 16f + camera.X;
                        pivotY = pivotY / 16f + camera.Y;
                    }
                    return;
                }

                // Cropping with UV adjustment happens only outside play mode. While playing, the
                // full quad goes to the buffer together with the clip set below.
                if (!Application.isPlaying) {
                    float _u = Mathf.Abs(u2 - u1);
                    float _v = Mathf.Abs(v2 - v1);

                    // UVs shrink in proportion to the pixels cut: with width 16 and x2 four past
                    // xmax, a quarter of the U span is taken off u2. When x1 is below xmin, dif is
                    // negative, so u1 moves inward.
                    if (x2 > xmax) {
                        int dif = x2 - xmax;
                        x2 = xmax;
                        u2 -= _u * ((float)dif / width);
                    }

                    if (x1 < xmin) {
                        int dif = x1 - xmin;
                        x1 = xmin;
                        u1 -= _u * ((float)dif / width);
                    }

                    if (y1 > ymax) {
                        int dif = y1 - ymax;
                        y1 = ymax;
                        v1 -= _v * ((float)dif / height);
                    }

                    if (y2 < ymin) {
                        int dif = y2 - ymin;
                        y2 = ymin;
                        v2 -= _v * ((float)dif / height);
                    }
                }
            }

            this.vert[0] = new Vector2(x1, y1);
            this.vert[1] = new Vector2(x2, y1);
            this.vert[2] = new Vector2(x2, y2);
            this.vert[3] = new Vector2(x1, y2);
            
            // Rotation and scale act about the pivot, which world mode has already converted to
            // pixels above.
            bool transform = this.rotation != 0 || this.scale != 1.0f;
            if (transform) {
                for (int i = 0; i < 4; ++i) {
                    this.vert[i] = TransformAround(this.vert[i], this.pivotX, this.pivotY, this.rotation, this.scale);
                }
            }
            
            // Each corner's depth interpolates between z1 and z2 by where its y sits between y1
            // and y2, then subtracts the layer bias and heights[i]·16. Unity clamps the fraction
            // to 0–1 and returns 0 when y1 equals y2.
            for (int i = 0; i < 4; ++i) {
                float dif = Mathf.InverseLerp(y1, y2, this.vert[i].y);
                float dist = Mathf.Lerp(z1, z2, dif) - layer;

                // Offset by depth
                dist -= this.heights[i] * 16;
                this.zb[i] = dist;
            }

            Vector2 uiOffset;
            // World pieces always follow camera shake, and screen pieces follow it only when the
            // camera asks for shaking UI. The camera is therefore read in both modes.
            if (coordMode == CoordKind.World || camera.shouldShakeUI) {
                uiOffset = camera.ShakeDir;
            }
            else {
                uiOffset = Vector2.zero;
            }

            for (int i = 0; i < 4; ++i) {
                vert[i] += uiOffset;
            }


            buffer.SetPalette(this.paletteLayer);
            // Each channel's shade adds the piece-wide shade. Channel alpha stays 1, and the
            // piece's alpha goes into each vertex instead.
            buffer.SetChannel(0, this.palette.firstChannel.hue, this.palette.firstChannel.shade + this._shade, 1.0f);
            buffer.SetChannel(1, this.palette.secondChannel.hue, this.palette.secondChannel.shade + this._shade, 1.0f);
            buffer.SetChannel(2, this.palette.thirdChannel.hue, this.palette.thirdChannel.shade + this._shade, 1.0f);
            buffer.SetChannel(3, this.palette.fourthChannel.hue, this.palette.fourthChannel.shade + this._shade, 1.0f);
            buffer.BakeChannels();

            if (this.clip) {
                buffer.SetClip(this.clip_x1, this.clip_y1, this.clip_x2, this.clip_y2);
            }
            else
            {
                buffer.RemoveClip();
            }

            // The winding for a triangle with clip-space verts [a,b,c] is:
            // cross(normalize(b-a), normalize(c-a))

            int vi0 = buffer.AddVertex(vert[0].x, vert[0].y, zb[0], u1, v1, mask, alpChanA, alpLayer);
            int vi1 = buffer.AddVertex(vert[1].x, vert[1].y, zb[1], u2, v1, maskU2, alpChanA, alpLayer);
            int vi2 = buffer.AddVertex(vert[2].x, vert[2].y, zb[2], u2, v2, maskU2, alpChanB, alpLayer);
            int vi3 = buffer.AddVertex(vert[3].x, vert[3].y, zb[3], u1, v2, mask, alpChanB, alpLayer);

            // edgeFlip splits the quad along the v1–v3 diagonal instead of v0–v2.
            if (this.edgeFlip) {
                buffer.AddTriangle(vi1, vi2, vi3);
                buffer.AddTriangle(vi1, vi0, vi3);
            }
            else {
                buffer.AddTriangle(vi2, vi1, vi0);
                buffer.AddTriangle(vi0, vi3, vi2);                
            }

            // Reverses the conversion done at the start, returning offsets and pivot to world
            // units.
            if (coordMode == CoordKind.World) {
                offsetX /= 16f;
                offsetY /= 16f;
                offsetZ /= 16f;
                offsetX += camera.X;
                offsetY += camera.Y;

                pivotX /= 16f;
                pivotY /= 16f;
                pivotX += camera.X;
                pivotY += camera.Y;
            }
        }
    }
}
