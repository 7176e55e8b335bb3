/*
 * Abstract map widget showing one floor of a world. Render walks each zone on currentFloor plus a
 * one-chunk border, draws one wang tile per chunk at 10 units per chunk, fades or hides it by
 * exploration, adds stair icons for visible chunks, then hands off to RenderIcons. Its size comes
 * from the floor's chunk rectangle. CenterOnEntity scrolls the parent so the entity's chunk sits
 * in the middle. world must be set before anything is drawn; exploration may be left null.
 */
using Lunar.Sprites;
using Lunar.UI;
using Lunar.Graphics;
using Lunar.Tilemap;
using Lunar.Core;

namespace Lunar.Gameplay {
	public abstract class WorldMapWidget<TileKind, ActionKind> : UIWidget {

		public World<TileKind, ActionKind> world;
		public WorldExploration exploration;

		private SpriteLayer wangTileset;
		private SpriteObject mapIcons;
		
		public int currentFloor;
		
		public abstract SpriteColorScheme GetPalette(WorldZone<TileKind, ActionKind> zone);
		public abstract void RenderIcons(RenderAttributes attributes);
		
		protected WorldMapWidget() {
		}
		
		protected override void Initialize() {
			mapIcons = SpriteBank.Instance.FindSprite("map_icons");

			var wang = SpriteBank.Instance.FindSprite("wang");
			wangTileset = wang.FindLayer("base");
			
			Alpha = 1f;
		}
		
		public void CenterOnEntity(WorldEntity<TileKind, ActionKind> entity) {

			if (entity == null)
				return;
			
			int tx, ty;
			ChunkKey key;
			world.streamer.GetLocalTileCoords(entity.PositionX, entity.PositionY, out tx, out ty, out key);

			// recenter the window scroll
			var floor = world.GetFloor(world.streamer.currentFloor);
			// This checks the streamer's current floor, not this widget's currentFloor.
			if (floor != null) {
				int x1, y1, x2, y2;
				this.GetRect(out x1, out y1, out x2, out y2);
				int cx = (x2 - x1) / 2;
				int cy = (y2 - y1) / 2;
				// Puts the chunk's centre at the parent's middle: chunk 4 in a parent 100 wide
				// gives -5 - 40 + 50 = 5.
				Parent.ScrollX = -5 + -key.X * 10 + Parent.GetWidth() / 2;
				Parent.ScrollY = -5 + -key.Y * 10 + Parent.GetHeight() / 2;
			}
		}
		
		protected void DrawIcon(RenderAttributes attributes, WorldEntity<TileKind, ActionKind> entity, string name) {
			// Entities on floors other than the one shown are skipped.
			if (entity == null || entity.Floor != currentFloor)
				return;
			
			int tx, ty;
			ChunkKey key;
			world.streamer.GetLocalTileCoords(entity.PositionX, entity.PositionY, out tx, out ty, out key);
			DrawIcon(attributes, key, name);
		}
		
		protected void DrawIcon(RenderAttributes attributes, ChunkKey key, string name) {
			
			// if this is in unexplored territory then quit
			float alpha = this.GetExplorationAlpha(key);
			// Unexplored chunks with no visited neighbour draw no icon.
			if (alpha <= 0f)
				return;
			
			int x, y, x2, y2;
			GetRect(out x, out y, out x2, out y2);
			
			SpriteLayer sl = mapIcons.FindLayer(name);
			if (sl == null)
				return;
			SpriteTile tile = sl.FindTile(0);
			if (tile == null)
				return;
			SpriteFrame frame = tile.FindFrame(0);
			if (frame == null)
				return;
			SpritePiece sprite = SpritePiece.Allocate();
			sprite.SetFrame(frame);
			// The icon is moved back by half a chunk cell from the chunk's position.
			FormatPiece(-5 + x + key.X * 10, -5 + y + key.Y * 10, sprite, attributes, SpriteColorScheme.Default);
			// Fades to half opacity on the edge of explored ground.
			sprite.alpha *= alpha;
			canvas.Add(sprite);
		}
		
		public override int GetWidth() {
			if (world == null || world.GetFloor(currentFloor) == null) {
				return 0;
			}
			
			var floor = world.GetFloor(currentFloor);
			
			int x1, y1, x2, y2;
			floor.GetChunkRect(out x1, out y1, out x2, out y2);
			
			// Chunk range -2..5 gives (5 - -2) * 10 = 70.
			return (x2-x1) * 10;
		}
		
		public override int GetHeight() {
			if (world == null || world.GetFloor(currentFloor) == null) {
				return 0;
			}
			
			var floor = world.GetFloor(currentFloor);
			
			int x1, y1, x2, y2;
			floor.GetChunkRect(out x1, out y1, out x2, out y2);
			
			return (y2-y1) * 10;
		}
		
		protected override void Render(RenderAttributes attributes) {
			
			if (world == null) {
				return;
			}
			
			int ox, oy, x2, y2;
			GetRect(out ox, out oy, out x2, out y2);
			
			
			foreach (var zone in world.Zones) {
				if (zone.Floor != currentFloor) {
					continue;
				}
				
				
				var palette = GetPalette(zone);
				
				// color scheme based on the zone
				
				for (int j=zone.minY-1; j <= zone.maxY+1; ++j) {
					for (int i=zone.minX-1; i <= zone.maxX+1; ++i) {
						var chunk = world.GetChunkAt(i, j, currentFloor);
						if (chunk == null)
							continue;
						
						int tileID = chunk.TileID;
						// A negative TileID means the chunk has no map tile.
						if (tileID < 0)
							continue;
						
						int variation = chunk.VariationID;
						
						// Uses the same tile index layout as WorldWangset.GetFrame.
						SpriteTile spriteTile = wangTileset.FindTile(tileID + 16 * variation);
						if (spriteTile == null)
							continue;
						
						SpriteFrame frame = spriteTile.FindFrame(0);
						
						SpritePiece sprite = SpritePiece.Allocate();
						sprite.SetFrame(frame);
						sprite.flipVertical = true;
						
						FormatPiece(ox + i * 10, oy + j * 10, sprite, attributes, palette);
						
						sprite.alpha *= GetExplorationAlpha(chunk.Key);
						
						
						if (sprite.alpha > 0f) {
							canvas.Add(sprite);
							
							// Stairs show only on visible chunks whose stair coordinates are both
							// non-negative.
							if (chunk.stairX >= 0 && chunk.stairY >= 0) {
								DrawIcon(attributes, chunk.Key, "stairs");
							}
						}
					}
				}
			}

			// icons
			RenderIcons(attributes);
		}
		
		private float GetExplorationAlpha(ChunkKey key) {
			// Without a tracker everything is fully shown; a visited chunk gets 1, an unvisited
			// chunk beside a visited one (left, right, up or down) gets 0.5, anything else 0.
			if (exploration != null && !exploration.WasVisited(key)) {
				// check around for a tile
				if (exploration.WasVisited(key, -1, 0) || exploration.WasVisited(key, 1, 0) || exploration.WasVisited(key, 0, -1) || exploration.WasVisited(key, 0, 1)) {
					return 0.5f;
				}
				
				return 0f;
			}
			return 1f;
		}
	}

}
