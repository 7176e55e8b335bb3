/*
 * Turns a chunk of tiles into sprite pieces on a canvas. GenerateGeometry visits every cell,
 * RenderTile adds one piece per tile layer that has a sprite layer, and AddPieceLayer resolves the
 * tile and its animation frame, fills in the piece and optionally adds a shadow below it.
 */
using UnityEngine;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Sprites;

namespace Lunar.Tilemap
{
	public class ChunkBuilder
	{
		public ChunkBuilder()
		{
		}

		protected static void AddPieceLayer(ref int order, int x, int y, GraphicCanvas canvas, SpriteLayer layer, TilePiece obj, Palette.Layer paletteLayer, float alpha)
		{
			if (layer == null)
				return;

			var tile = layer.FindTile((int)obj.tileID);
			if (tile == null)
				return;

			int tileFrame;

			// Animated tiles pick their frame from the current time; other tiles use frame 0.
			if (obj.Animated)
				tileFrame = tile.CalculateFrameNumber(Time.time, obj.AnimationDuration, true);
			else
				tileFrame = 0;

			var firstFrame = tile.FindFrame(tileFrame);

			if (firstFrame == null)
				return;

			var piece = SpritePiece.Allocate();
			piece.SetFrame(firstFrame);

			piece.flipHorizontal = obj.FlipHorizontal;
			piece.flipVertical = obj.FlipVertical;

			piece.offsetX = x + obj.OfsX;
			piece.offsetY = y + obj.OfsY;
			piece.offsetZ = obj.OfsZ;
			piece.alpha = alpha;

			piece.orderLayer = order;
			piece.paletteLayer = paletteLayer;

			piece.orientation = obj.Vertical ? SpriteOrientation.Vertical : SpriteOrientation.Horizontal;
			piece.edgeFlip = obj.EdgeFlip;
			piece.coordMode = CoordKind.World;

			// Bottom-left alignment makes the tile's offset its lower-left corner in world units.
			piece.alignX = SpriteAlignHorizontal.Left;
			piece.alignY = SpriteAlignVertical.Bottom;

			for (int i = 0; i < 4; i += 1)
				piece.heights[i] = obj.GetHeight(i);

			piece.alphaMask = obj.AlphaMask;
			piece.palette = obj.palette;

			canvas.Add(piece);

			if (obj.HasShadow)
			{
				// The shadow is the same frame shifted two units down at full alpha.
				var shadow = SpriteUtils.BuildShadow(piece, 2.0f, 1.0f);
				canvas.Add(shadow);
			}

			// Incremented only when a piece was added, so successive layers of one tile get
			// consecutive orders.
			order += 1;
		}

		public static void RenderTile(int x, int y, GraphicCanvas canvas, TileChunk source, int offsetX, int offsetY, Palette.Layer paletteLayer, RenderAttributes attributes)
		{
			TileGroup tile = source.GetTileAt(x, y);
			if (tile == null)
				return;

			// Each tile restarts from the caller's order layer, so layers of different tiles share
			// order values.
			int order = attributes.orderLayer;

			foreach (TilePiece layer in tile.Layers)
			{
				if (layer.layer == null)
					continue;

				AddPieceLayer(ref order, offsetX + x, offsetY + y, canvas, layer.layer, layer, paletteLayer, attributes.alpha);
			}
		}

		public static void GenerateGeometry(GraphicCanvas canvas, TileChunk source, int offsetX, int offsetY, Palette.Layer paletteLayer, RenderAttributes attributes)
		{
			var width = source.GetWidth();
			var height = source.GetHeight();

			for (var ty = 0; ty < height; ty += 1)
				for (var tx = 0; tx < width; tx += 1)
					RenderTile(tx, ty, canvas, source, offsetX, offsetY, paletteLayer, attributes);
		}
	}
}
