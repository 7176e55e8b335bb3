/*
 * Renders a sprite frame into a standalone point-filtered texture in one of several view modes,
 * and builds shadow pieces from an existing sprite piece. The texture path clears a buffer the
 * size of the frame's tile, writes each frame pixel at the frame's offset inside that tile, then
 * uploads the buffer once.
 */
using UnityEngine;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Utils;

namespace Lunar.Sprites
{
	public static class SpriteUtils
	{
        public static Texture2D GenerateTextureFromSprite(SpriteFrame curFrame, Graphics.Palette palette, SpriteViewMode frameMode)
		{
			var tile = curFrame.Tile;
			var result = new Texture2D(tile.Width, tile.Height, TextureFormat.ARGB32, false);
			result.filterMode = FilterMode.Point;

			var pixels = new Color32[tile.Width * tile.Height];
            // In Alpha mode the background is opaque black, so unset pixels read as empty; the
            // other modes leave it fully transparent.
            var clearColor = new Color32(0, 0, 0, frameMode == SpriteViewMode.Alpha ? (byte)(255) : (byte)(0));

			for (var i = 0; i < pixels.Length; i += 1)
				pixels [i] = clearColor;

			for (var tileY = 0; tileY < curFrame.Height; tileY += 1)
			{
				for (var tileX = 0; tileX < curFrame.Width; tileX += 1)
				{
					var worldX = curFrame.xofs + tileX;
					var worldY = curFrame.yofs + tileY;

					// Rows are flipped because texture row 0 is the bottom, so frame row 0 lands
					// in the top row of the tile.
					worldY = tile.Height - 1 - worldY;

					var index = worldX + worldY * tile.Width;
					var pixel = curFrame.Data.GetPixelAt (tileX, tileY);

					// Transparent pixels keep the clear colour, except in Alpha mode, which must
					// draw them as black.
					if (pixel.opaque || frameMode == SpriteViewMode.Alpha) {
						switch (frameMode) {
						case SpriteViewMode.Shades:
						// Maps shade 0..7 onto 0..255; shade 3 gives 255 * 3 / 7 = 109.
						var shade = (byte)(255.0f * (pixel.shade / 7.0f));
						pixels [index] = new Color32 (shade, shade, shade, 255);
						break;
						case SpriteViewMode.Channels:
						switch (pixel.mask) {
						case 0: pixels [index] = new Color32 (255, 0, 0, 255); break;
						case 1: pixels [index] = new Color32 (0, 255, 0, 255); break;
						case 2: pixels [index] = new Color32 (0, 0, 255, 255); break;
						case 3: pixels [index] = new Color32 (255, 255, 0, 255); break;
						default: pixels [index] = new Color32 (0, 255, 255, 255); break;
						}
						break;
						case SpriteViewMode.Alpha:
						var bit = (byte)(pixel.opaque ? 0xFF : 0x00);
						pixels [index] = new Color32 (bit, bit, bit, 255);
						break;
						default:
						pixels [index] = palette.GetShade (pixel.hue, pixel.shade);
						break;
						}
					}
				}
			}

			result.SetPixels32 (pixels);
			result.Apply ();

			return result;
		}

		public static SpritePiece BuildShadow(SpritePiece otherPiece, float offset, float alpha = 1.0f, Palette.Layer paletteLayer = Palette.Layer.A, bool copyHeight = false)
		{
			// Returns null when the source has no frame, so callers get no piece back in that
			// case.
			if (otherPiece.frame == null)
				return null;

			var piece = SpritePiece.Allocate ();

			piece.SetFrame (otherPiece.frame);

            piece.offsetX = otherPiece.offsetX;
			// The shadow is the same frame moved down by offset, flipped vertically and laid flat
			// at ground level (offsetZ 0) on the shadow output layer.
			piece.offsetY = otherPiece.offsetY - offset;
			piece.offsetZ = 0;
			piece.flipVertical = true;
			piece.orientation = SpriteOrientation.Horizontal;
			piece.orderLayer = otherPiece.orderLayer;
			piece.paletteLayer = paletteLayer;
			piece.outputLayer = CanvasRenderLayerKind.Shadow;
			piece.coordMode = CoordKind.World;
			piece.alpha = alpha;

			// Heights are copied only on request; otherwise they stay as Allocate left them.
			if (copyHeight)
				for (var i = 0; i < 4; i += 1)
					piece.heights [i] = otherPiece.heights [i];

			piece.alignX = otherPiece.alignX;
			piece.alignY = otherPiece.alignY;

			return piece;
		}
	}
}
