/*
 * Holds one floor's tiles in a flat row-major array. GenerateTiles must run first: it takes the
 * chunk bounds of the zones on this floor, pads them by two chunks, converts them to tile
 * coordinates and allocates the array. GenerateSpawns then walks the interior tiles, counts
 * same-kind neighbours and lets the owning world prepare each tile in place. GetTileAt and
 * SetTileAt turn world tile coordinates into array offsets and ignore anything outside the bounds.
 */
using System;
using System.Collections.Generic;
using Lunar.Core;
using Lunar.Tilemap;
using Lunar.Utils;

namespace Lunar.Gameplay {
	
	public class WorldFloor<TileKind, ActionKind> {

		private World<TileKind, ActionKind> _owner;
		private int _floor;
		private WorldChunk<TileKind, ActionKind>.Tile[] _tiles;
		private int _minX, _minY, _maxX, _maxY, _width, _height;
		
		public WorldFloor(World<TileKind, ActionKind> world, int floor) {
			_owner = world;
			_floor = floor;
		}
		
		public int Floor {
			get {
				return _floor;
			}
		}

		public int minX {
			get {
				return _minX;
			}
		}

		public int minY {
			get {
				return _minY;
			}
		}

		public int maxX {
			get {
				return _maxX;
			}
		}

		public int maxY {
			get {
				return _maxY;
			}
		}
		
		// fetch min, max x+y for zones
		public void GenerateTiles(IEnumerable<WorldZone<TileKind, ActionKind>> zones) {
			// Rebuild only creates a floor when some zone uses it, so at least one zone replaces
			// these starting values.
			_minX = 99999;
			_minY = 99999;
			_maxX = -99999;
			_maxY = -99999;
			
			// find the min, max boundaries
			foreach (WorldZone<TileKind, ActionKind> zone in zones) {
				if (zone.Floor != _floor) {
					continue;
				}
				_minX = MathUtils.Min(_minX, zone.minX);
				_minY = MathUtils.Min(_minY, zone.minY);
				_maxX = MathUtils.Max(_maxX, zone.maxX);
				_maxY = MathUtils.Max(_maxY, zone.maxY);
			}
			
			// Two chunks of padding on each side. With a chunk size of 8, chunk range 0..3 becomes
			// -2..5, then tiles -16..40 and a width of 57; maxX is the first tile of the last
			// chunk, not its end.
			_minX -= 2;
			_minY -= 2;
			_maxX += 2;
			_maxY += 2;
			
			_minX *= GameManager.ChunkSize;
			_minY *= GameManager.ChunkSize;
			_maxX *= GameManager.ChunkSize;
			_maxY *= GameManager.ChunkSize;
			
			_width = _maxX - _minX + 1;
			_height = _maxY - _minY + 1;
			
			_tiles = new WorldChunk<TileKind, ActionKind>.Tile[_width * _height];
		}
		
		public void GenerateSpawns(IEnumerable<WorldZone<TileKind, ActionKind>> zones) {
			
			// now for the first pass
			for (int j=minY+1; j <= maxY-1; ++j) {
				for (int i=minX+1; i <= maxX-1; ++i) {
					WorldChunk<TileKind, ActionKind>.Tile cur;
					int count, ofs;
					
					GetAdjacencyCountForTile(i, j, out cur, out count, out ofs);
					
					_owner.PrepareTile(i, j, ref cur, count);
					
					// Written back in place in row order, so tiles below and to the left are
					// already prepared when later tiles count their neighbours.
					_tiles[ofs] = cur;
				}
			}
		}
		public void GetAdjacencyCountForTile(int x, int y, out WorldChunk<TileKind, ActionKind>.Tile cur, out int count, out int ofs) {
			
			// Converts to buffer-relative coordinates; the caller must pass an interior tile.
			x -= minX;
			y -= minY;
					
			ofs = x + y * _width;
			cur = _tiles[ofs];
			
			// left, right, up, down, downleft, downright, upleft, upright
			WorldChunk<TileKind, ActionKind>.Tile sl = _tiles[ofs - 1];
			WorldChunk<TileKind, ActionKind>.Tile sr = _tiles[ofs + 1];
			// "Up" is +width, so rows grow upward.
			WorldChunk<TileKind, ActionKind>.Tile su = _tiles[ofs + _width];
			WorldChunk<TileKind, ActionKind>.Tile sd = _tiles[ofs - _width];
			WorldChunk<TileKind, ActionKind>.Tile sdl = _tiles[ofs - _width - 1];
			WorldChunk<TileKind, ActionKind>.Tile sdr = _tiles[ofs - _width + 1];
			WorldChunk<TileKind, ActionKind>.Tile sul = _tiles[ofs + _width - 1];
			WorldChunk<TileKind, ActionKind>.Tile sur = _tiles[ofs + _width + 1];
			
			count = 0;
			
			// Only the kind is compared, giving a count from 0 to 8.
			if (sl.kind.Equals(cur.kind))
				count++;
			
			if (sr.kind.Equals(cur.kind))
				count++;
			
			if (sd.kind.Equals(cur.kind))
				count++;
			
			if (su.kind.Equals(cur.kind))
				count++;
				
			if (sdl.kind.Equals(cur.kind))
				count++;
				
			if (sul.kind.Equals(cur.kind))
				count++;
				
			if (sdr.kind.Equals(cur.kind))
				count++;
				
			if (sur.kind.Equals(cur.kind))
				count++;
		}

		public WorldChunk<TileKind, ActionKind>.Tile GetTileAt(int x, int y) {
			int ofs = GetTileOffset(x, y);
			// Out-of-range coordinates read as a default tile; SetTileAt ignores them.
			if (ofs < 0)
				return new WorldChunk<TileKind, ActionKind>.Tile();
			return _tiles[ofs];
		}
		
		public void SetTileAt(int x, int y, WorldChunk<TileKind, ActionKind>.Tile value) {
			int ofs = GetTileOffset(x, y);
			if (ofs < 0)
				return;
			_tiles[ofs] = value;
		}

		public void GetTileRect(out int x1, out int y1, out int x2, out int y2) {
			x1 = _minX;
			y1 = _minY;
			x2 = _maxX;
			y2 = _maxY;
		}
		
		public void GetChunkRect(out int x1, out int y1, out int x2, out int y2) {
			// The tile bounds are exact chunk multiples, so this recovers the padded chunk range:
			// -16 / 8 gives -2.
			x1 = _minX / GameManager.ChunkSize;
			y1 = _minY / GameManager.ChunkSize;
			x2 = _maxX / GameManager.ChunkSize;
			y2 = _maxY / GameManager.ChunkSize;
		}
		
		private int GetTileOffset(int x, int y) {
			x -= _minX;
			y -= _minY;
			if (x < 0 || y < 0 || x >= _width || y >= _height) {
				return -1;
			}
			return x + y * _width;
		}
	}
	
}
