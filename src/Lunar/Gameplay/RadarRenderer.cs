/*
 * Draws a minimap around a target entity into the player's canvas. Each Render reads the radar
 * window's rectangle, finds the target's chunk and tile inside it, draws a 6 by 6 block of chunk
 * tiles from the shared wang tileset, then adds one dot per entity on the target's floor that has
 * a radar hue. Every piece is clipped to an inset of the window and drawn above the caller's order
 * layer, with dots above tiles.
 */
using Lunar.Core;
using Lunar.Utils;
using Lunar.UI;
using Lunar.Tilemap;
using Lunar.Graphics;
using Lunar.Sprites;


namespace Lunar.Gameplay {
	public class RadarRenderer<TileKind, ActionKind> {

		public Palette.Layer paletteLayer;

		private SpriteObject		_radarSprite;
		private UIWidget 			_radarWnd;
		private World<TileKind, ActionKind> _world;
		
		private int 				_radarX1;
		private int					_radarY1;
		private int 				_radarX2;
		private int					_radarY2;
		private PlayerInstance playerInstance;
		
		public RadarRenderer(PlayerInstance playerInstance, World<TileKind, ActionKind> world, UIWidget targetWnd, string spriteName) {
			this.playerInstance = playerInstance;
			this._world = world;
			this._radarWnd = targetWnd;
			this._radarSprite = SpriteBank.Instance.FindSprite(spriteName);
			this._radarSprite.Cache();
		}
		
		/// <summary>
		/// The layer number picks the frame by name: "1" for a normal dot, "2" for the blinking
		/// target frame.
		/// </summary>
		private SpritePiece RenderRadarPoint(ref RenderAttributes attributes, float x, float y, int layer) {
			SpritePiece piece = SpritePiece.Allocate();
			piece.SetFrame(_radarSprite.FindFrame(layer.ToString(), 0, 0));
			piece.offsetX = x;
			piece.offsetY = y;
			// +15 keeps dots above the chunk tiles, which use +10.
			piece.orderLayer = attributes.orderLayer + 15;
			piece.alignX = SpriteAlignHorizontal.Center;
			piece.alignY = SpriteAlignVertical.Center;
			piece.paletteLayer = paletteLayer;
			piece.alpha = attributes.alpha;
			
			return piece;
		}

		private void ClipPiece(SpritePiece piece) {
			piece.clip = true;
			// Clip insets are 9 left, 8 top, 11 right and 9 bottom of the window rectangle.
			piece.clip_x1 = _radarX1 + 9;
			piece.clip_y1 = _radarY1 + 8;
			piece.clip_x2 = _radarX2 - 11;
			piece.clip_y2 = _radarY2 - 9;
		}

		public void Render(RenderAttributes attributes, WorldEntity<TileKind, ActionKind> target) {
			_radarWnd.GetRect(out _radarX1, out _radarY1, out _radarX2, out _radarY2);
			// Window centre; the target is drawn here.
			int mx = (_radarX1 + _radarX2) / 2;
			int my = (_radarY1 + _radarY2) / 2;
			
			GraphicCanvas canvas = playerInstance.Canvas;
			
			ChunkKey baseKey;
			int tx, ty;
			_world.streamer.GetLocalTileCoords(target.PositionX, target.PositionY, out tx, out ty, out baseKey);

			// Shifts chunk tiles by the target's tile position inside its chunk: tx = 5 leaves
			// them in place, tx = 8 moves them 3 units left.
			float tofsx = -(tx-5);
			float tofsy = -(ty-5);
			
			// draw the chunks
			for (int j=-3; j <= 2; ++j) {
				for (int i=-3; i <= 2; ++i) {
					ChunkKey key = new ChunkKey(baseKey.X + i, baseKey.Y + j, baseKey.Floor);
					var chunk = _world.GetChunkAt(key);
					if (chunk == null) {
						continue;
					}
					
					var frame = WorldWangset.GetFrame(chunk.TileID, chunk.VariationID);
					if (frame == null) {
						continue;
					}
					
					var sprite = SpritePiece.Allocate();
					sprite.SetFrame(frame);
					sprite.offsetX = mx + i * 10 + tofsx;
					sprite.offsetY = my + j * 10 + tofsy;
					sprite.orderLayer = attributes.orderLayer + 10;
					sprite.flipVertical = true;
					sprite.alignX = SpriteAlignHorizontal.Center;
					sprite.alignY = SpriteAlignVertical.Center;
					sprite.paletteLayer = paletteLayer;
					sprite.alpha = attributes.alpha;
					
					sprite.Tint(Hue.Gray);
					sprite.shade = -1;

					sprite.marked = true;
					ClipPiece(sprite);
					canvas.Add(sprite);
				}
			}
			
			// draw the moving points
			_world.grid.IterateOnCanvas<WorldEntity<TileKind, ActionKind>>(canvas, (entity) => {
				// Entities on other floors are skipped.
				if (entity.Floor != baseKey.Floor) {
					return SpatialIteration.Continue;
				}
				
				Hue hue = entity.GetRadarHue();
				if (hue == Hue.None) {
					return SpatialIteration.Continue;
				}
				
				// Dots are offset from the centre by the raw position difference, so the target
				// itself lands on the centre.
				float dx = entity.PositionX - target.PositionX;
				float dy = entity.PositionY - target.PositionY;
				
				int layer;
				
				// Only the target alternates between frames 1 and 2, timed by the player clock.
				if (entity == target && MathUtils.Blink(playerInstance.clock, 0.5f)) {
					layer = 2;
				} else {
					layer = 1;
				}
				
				var piece = RenderRadarPoint(ref attributes, mx + dx, my + dy, layer);
				ClipPiece(piece);
				piece.Tint(hue);
				canvas.Add(piece);
				return SpatialIteration.Continue;
			});
		}
	}
}
