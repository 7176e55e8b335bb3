/*
 * Lays out a rectangular zone of world chunks, links it to neighbouring zones and builds its
 * chunks in four passes. The directional SetLayout places a zone beside another with a one-chunk
 * gap and records one ZoneConnection in both zones' lists. GenerateFirstPass to GenerateFourthPass
 * must run in order: first the wang map and chunks, then a filler ring and chunk generation, then
 * exit marking and a spawn seed, then stairs to linked dungeons and population. Chunks are kept in
 * the zone and in the owning World, keyed by X, Y and Floor.
 */
using System.Collections.Generic;
using System.Linq;
using Lunar.Core;
using Lunar.Sprites;
using Lunar.Tilemap;
using Lunar.Utils;
using Lunar.XML;
using UnityEngine;

namespace Lunar.Gameplay {
	public abstract class WorldZone<TileKind, ActionKind> {
		/// <summary>
		/// Link made by the directional SetLayout; direction is where dest lies from source.
		/// </summary>
		public class ZoneConnection {
			public int offset;
			public WorldZone<TileKind, ActionKind> source;
			public WorldZone<TileKind, ActionKind> dest;
			public WangEdgeDirection direction;
			public ZoneConnection(WangEdgeDirection direction, int offset, WorldZone<TileKind, ActionKind> source, WorldZone<TileKind, ActionKind> dest) {
				this.direction = direction;
				this.offset = offset;
				this.source = source;
				this.dest = dest;
			}
			/// <summary>
			/// Returns, in zone's local coordinates, the gap cell just outside zone on the side
			/// facing the other zone, starting from the overlap's first row or column plus offset.
			/// Example: source at minX 0, minY 0, width 4, and dest placed East with layout offset
			/// 0 at minX 5, minY 0; with offset 1, dest gets (-1, 1) and source gets (4, 1), both
			/// the global cell (4, 1).
			/// </summary>
			public void GetExitCoords(WorldZone<TileKind, ActionKind> zone, out int px, out int py) {
				px = 0;
				py = 0;
				int y = MathUtils.Max(source.minY, dest.minY) - zone.minY;
				int x = MathUtils.Max(source.minX, dest.minX) - zone.minX;
				switch (direction) {
					case WangEdgeDirection.West:
						if (zone == dest) {
							px = dest.Width;
							py = y + offset;
						}
						else {
							px = -1;
							py = y + offset;
						}
						break;
					case WangEdgeDirection.East:
						if (zone == dest) {
							px = -1;
							py = y + offset;
						}
						else {
							px = source.Width;
							py = y + offset;
						}
						break;
					case WangEdgeDirection.South:
						if (zone == dest) {
							px = x + offset;
							py = -1;
						}
						else {
							px = x + offset;
							py = source.Height;
						}
						break;
					case WangEdgeDirection.North:
						if (zone == dest) {
							px = x + offset;
							py = dest.Height;
						}
						else {
							px = x + offset;
							py = -1;
						}
						break;
				}
			}
		}

		private int _ID;

		public int Floor;

		public WorldZone<TileKind, ActionKind> adjacentDown;
		public WorldZone<TileKind, ActionKind> adjacentUp;
		public WorldZone<TileKind, ActionKind> adjacentLeft;
		public WorldZone<TileKind, ActionKind> adjacentRight;

		private int _minX;
		private int _minY;
		private int _maxX;
		private int _maxY;
		private int _width;
		private int _height;

		protected RandomGenerator _rndGen;

		/// <summary>
		/// Gap in chunks between adjacent zones, also used as each connection's offset.
		/// </summary>
		public const int borderSize = 1;

		private string _name;

		/// <summary>
		/// Holds only chunks this zone created; the World may already hold a chunk for a key from
		/// another zone.
		/// </summary>
		private Dictionary<ChunkKey, WorldChunk<TileKind, ActionKind>> _chunks = new Dictionary<ChunkKey, WorldChunk<TileKind, ActionKind>>();

		private WangEdgeMap _wangMap;
		private bool _wrapAround;
		private World<TileKind, ActionKind> _world;
		private List<WorldZone<TileKind, ActionKind>> _dungeons = new List<WorldZone<TileKind, ActionKind>>();
		public List<ZoneConnection> connections = new List<ZoneConnection>();

		/// <summary>
		/// Set in GenerateThirdPass and used to reseed in GenerateFourthPass; 0 until then.
		/// </summary>
		private uint _spawnSeed;

		public WorldZone(World<TileKind, ActionKind> owner, uint seed) {
			this._world = owner;
			_ID = 0;
			this._rndGen = new RandomGenerator(seed);
		}

		public int ID {
			get { return _ID; }
		}

		public IEnumerable<WorldChunk<TileKind, ActionKind>> Chunks {
			get { return _chunks.Values; }
		}

		public void AddDungeon(WorldZone<TileKind, ActionKind> zone) {
			_dungeons.Add(zone);
		}

		public SpatialGrid grid {
			get { return _world.grid; }
		}

		public PlayerInstance playerInstance {
			get { return _world.playerInstance; }
		}

		public PlayerState playerState {
			get { return _world.playerState; }
		}

		public int Width {
			get { return _width; }
		}

		public int Height {
			get { return _height; }
		}

		public int minX {
			get { return _minX; }
		}

		public int minY {
			get { return _minY; }
		}

		public int maxX {
			get { return _maxX; }
		}

		public int maxY {
			get { return _maxY; }
		}

		protected RandomGenerator rndGen {
			get { return _rndGen; }
		}

		public string Name {
			get { return _name; }
			set {
				_name = value;
			}
		}

		public World<TileKind, ActionKind> World {
			get { return _world; }
		}

		/// <summary>
		/// Takes global chunk coordinates. Outside the rectangle it returns tileID -1, except at
		/// the exit cell of a connection whose dest is this zone: 10 when that cell is left or
		/// right of the zone, 5 when above or below. GenerateFirstPass makes chunks only for tileID
		/// 0 or more.
		/// </summary>
		public WangTile GetWangTileAt(int x, int y) {
			x -= _minX;
			y -= _minY;
			if (x < 0 || y < 0 || x >= _width || y >= _height) {
				WangTile invalid = new WangTile();
				invalid.tileID = -1;
				foreach (var conn in connections) {
					if (conn.dest != this) {
						continue;
					}
					int px;
					int py;
					conn.GetExitCoords(this, out px, out py);
					if (px == x && py == y) {
						if (px < 0 || px >= _width) {
							invalid.tileID = 10;
						}
						else {
							invalid.tileID = 5;
						}
						break;
					}
				}
				return invalid;
			}
			return _wangMap.GetTileAt(x, y);
		}

		/// <summary>
		/// Places this zone relative to top's minimum corner on Floor -1, so its ChunkKeys differ
		/// from those of a zone on another floor at the same X and Y, and registers it with top for
		/// stairs.
		/// </summary>
		public void SetLayoutAsDungeon(WorldZone<TileKind, ActionKind> top, int width, int height, int xofs, int yofs, bool wrap = false) {
			int offsetx = top.minX + xofs;
			int offsety = top.minY + yofs;
			SetLayout(offsetx, offsety, width, height, wrap);
			Floor = -1;
			top.AddDungeon(this);
		}

		/// <summary>
		/// Sets the adjacency fields of both zones and adds one ZoneConnection, with this zone as
		/// dest, to both lists. Example East: zone spans X 0..3, so bx = 3 + 1 + 1 = 5 and column 4
		/// stays as the gap. An unknown direction returns with nothing changed.
		/// </summary>
		public void SetLayout(WangEdgeDirection dir, WorldZone<TileKind, ActionKind> zone, int width, int height, int offset, bool wrap = false) {
			int bx;
			int by;
			switch (dir) {
				case WangEdgeDirection.East:
					bx = zone.maxX + 1 + borderSize;
					by = zone.minY + offset; 
					zone.adjacentRight = this;
					adjacentLeft = zone;
					break;
				case WangEdgeDirection.West:
					bx = zone.minX - (width + borderSize);
					by = zone.minY + offset;
					zone.adjacentLeft = this;
					adjacentRight = zone;
					break;
				case WangEdgeDirection.South:
					bx = zone.minX + offset;
					by = zone.maxY + 1 + borderSize;
					zone.adjacentDown = this;
					adjacentUp = zone;
					break;
				case WangEdgeDirection.North:
					bx = zone.minX + offset;
					by = zone.minY - (height + borderSize);
					zone.adjacentUp = this;
					adjacentDown = zone;
					break;
				default:
					return; // error
			}
			SetLayout(bx, by, width, height, wrap);
			var conn = new ZoneConnection(dir, borderSize, zone, this);
			connections.Add(conn);
			zone.connections.Add(conn);
		}

		/// <summary>
		/// Bounds are inclusive: x 2 with width 3 gives maxX 4. The new WangEdgeMap is seeded from
		/// the zone generator's Seed and drops exits added earlier, so this must precede
		/// GenerateFirstPass.
		/// </summary>
		public void SetLayout(int x, int y, int width, int height, bool wrap = false) {
			_minX = x;
			_minY = y;
			_maxX = x + (width - 1);
			_maxY = y + (height - 1);
			_wrapAround = wrap;
			_wangMap = new WangEdgeMap(width, height, (int)_rndGen.Seed, wrap, wrap);
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Each edge flag is true when the key lies on that inclusive bound, so a corner chunk gets
		/// two.
		/// </summary>
		protected WorldChunk<TileKind, ActionKind> GenerateChunk(ChunkKey key, int tileID, int variationID) {
			var chunk = CreateChunk(key, tileID, variationID);
			chunk.edgeLeft = key.X == _minX;
			chunk.edgeRight = key.X == _maxX;
			chunk.edgeUp = key.Y == _minY;
			chunk.edgeDown = key.Y == _maxY;
			_chunks[key] = chunk;
			this.World.SetChunkAt(key, chunk);
			return chunk;
		}

		/// <summary>
		/// Exits of every connection, with this zone as source or dest, go into the map before
		/// Generate. The scan then covers a one-cell ring so exit cells in the gap get chunks; a
		/// key already in the World is kept.
		/// </summary>
		public virtual void GenerateFirstPass() {
			foreach (ZoneConnection conn in connections) {
				int px, py;
				conn.GetExitCoords(this, out px, out py);
				_wangMap.AddExit(px, py);
			}
			_wangMap.Generate();
			_wangMap.FixConnectivity();

			for (int y = _minY - 1; y <= _maxY + 1; y++) {
				for (int x = _minX - 1; x <= _maxX + 1; x++) {
					WangTile wangTile = GetWangTileAt(x, y);
					if (wangTile.tileID >= 0) {
						ChunkKey key = new ChunkKey(x, y, Floor);
						WorldChunk<TileKind, ActionKind> chunk = World.GetChunkAt(key);
						if (chunk == null) {
							chunk = GenerateChunk(key, wangTile.tileID, wangTile.variationID);
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks at this zone's own Floor. Returns an empty list when none exist.
		/// </summary>
		public List<ChunkKey> GetDeadEnds() {
			List<ChunkKey> candidates = new List<ChunkKey>();
			for (int y = minY; y <= maxY; y++) {
				for (int x = minX; x <= maxX; x++) {
					ChunkKey key = new ChunkKey(x, y, Floor);
					var chunk = World.GetChunkAt(key);
					if (chunk != null && DungeonUtils.IsDeadEnd(chunk.TileID)) {
						candidates.Add(key);
					}
				}
			}
			return candidates;
		}

		/// <summary>
		/// For each dungeon, intersects both dead-end lists by X and Y only, since their floors
		/// differ, picks one common key and puts the stair at tile (5, 5) in both chunks; a dungeon
		/// with no common dead-end gets no stairs.
		/// </summary>
		private void GenerateStairs() {
			if (_dungeons.Count > 0) {
				List<ChunkKey> candidates = GetDeadEnds();
				foreach (var other in _dungeons) {
					List<ChunkKey> candidatesOther = other.GetDeadEnds();
					List<ChunkKey> common = candidates.Where(o => candidatesOther.Exists(k => k.X == o.X && k.Y == o.Y)).ToList();
					if (common.Count > 0) {
						ChunkKey pos = _rndGen.RandomItem<ChunkKey>(common, false);
						Debug.Log("Created stairs in chunk " + pos);

						WorldChunk<TileKind, ActionKind> chunk1 = World.GetChunkAt(pos.X, pos.Y, Floor);
						WorldChunk<TileKind, ActionKind> chunk2 = World.GetChunkAt(pos.X, pos.Y, other.Floor);
						if (chunk1 != null && chunk2 != null) {
							int x = 5;
							int y = 5;

							chunk1.stairX = x;
							chunk1.stairY = y;
							chunk2.stairX = x;
							chunk2.stairY = y;
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills every still-empty cell of the one-cell ring, corners included, with a tile 0
		/// chunk, then generates each chunk in Chunks; ring chunks made by another zone are not
		/// among them.
		/// </summary>
		public virtual void GenerateSecondPass() {
			for (int x = _minX - 1; x <= _maxX + 1; x++) {
				ChunkKey top = new ChunkKey(x, _minY - 1, Floor);
				WorldChunk<TileKind, ActionKind> topChunk = World.GetChunkAt(top);
				if (topChunk == null) {
					GenerateChunk(top, 0, 0);
				}
				ChunkKey bottom = new ChunkKey(x, _maxY + 1, Floor);
				WorldChunk<TileKind, ActionKind> bottomChunk = World.GetChunkAt(bottom);
				if (bottomChunk == null) {
					GenerateChunk(bottom, 0, 0);
				}
			}
			for (int y = _minY - 1; y <= _maxY + 1; y++) {
				ChunkKey left = new ChunkKey(_minX - 1, y, Floor);
				WorldChunk<TileKind, ActionKind> leftChunk = World.GetChunkAt(left);
				if (leftChunk == null) {
					GenerateChunk(left, 0, 0);
				}
				ChunkKey right = new ChunkKey(_maxX + 1, y, Floor);
				WorldChunk<TileKind, ActionKind> rightChunk = World.GetChunkAt(right);
				if (rightChunk == null) {
					GenerateChunk(right, 0, 0);
				}
			}
			foreach (var chunk in Chunks) {
				chunk.Generate();
			}
		}

		private void SetTileBorder(ref WorldChunk<TileKind, ActionKind>.Tile tile) {
			tile.border = true;
		}

		/// <summary>
		/// The seed is drawn first, so it depends on all earlier draws from _rndGen.
		/// </summary>
		public virtual void GenerateThirdPass() {
			_spawnSeed = (uint)_rndGen.RandomInt(0, 20000);
			foreach (var conn in connections) {
				if (conn.source != this) {
					continue;
				}
				int px, py;
				conn.GetExitCoords(this, out px, out py);
				// Local exit plus minX, minY gives the gap cell's World key; the chunks on either
				// side then point at the zone across the gap, and the one in dest loses its facing
				// edge flag. Only East and West are handled.
				px += minX;
				py += minY;

				switch (conn.direction) {
					case WangEdgeDirection.East: {
						WorldChunk<TileKind, ActionKind> target = World.GetChunkAt(px + 1, py, Floor);
						if (target != null) {
							target.edgeLeft = false;
							target.adjancentZone = conn.source;
						}
						WorldChunk<TileKind, ActionKind> exit = World.GetChunkAt(px - 1, py, Floor);
						if (exit != null) {
							exit.adjancentZone = conn.dest;
						}
						break;
					}
					case WangEdgeDirection.West: {
						WorldChunk<TileKind, ActionKind> target = World.GetChunkAt(px - 1, py, Floor);
						if (target != null) {
							target.edgeRight = false;
							target.adjancentZone = conn.source;
						}
						WorldChunk<TileKind, ActionKind> exit = World.GetChunkAt(px + 1, py, Floor);
						if (exit != null) {
							exit.adjancentZone = conn.dest;
						}
						break;
					}
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Reseeding makes stair choice and later spawn picks depend only on _spawnSeed; stairs are
		/// set before chunks populate.
		/// </summary>
		public virtual void GenerateFourthPass() {
			_rndGen = new RandomGenerator(_spawnSeed);
			GenerateStairs();
			foreach (var chunk in Chunks) {
				chunk.Populate();
			}
		}

		public override string ToString() {
			return _name;
		}

		/// <summary>
		/// Changes only the bounds; Width, Height and the wang map stay from the last SetLayout.
		/// </summary>
		public void SetRect(int minX, int minY, int width, int height) {
			_minX = minX;
			_minY = minY;
			_maxX = minX + width - 1;
			_maxY = minY + height - 1;
		}

		/// <summary>
		/// Bounds are inclusive, so the gap ring around the zone does not intersect.
		/// </summary>
		public bool Intersects(int chunkX, int chunkY) {
			return chunkX >= _minX && chunkX <= _maxX && chunkY >= _minY && chunkY <= _maxY;
		}

		protected abstract WorldChunk<TileKind, ActionKind> CreateChunk(ChunkKey key, int tileID, int variationID);
		public abstract void GenerateTile(WorldChunk<TileKind, ActionKind> chunk, ref WorldChunk<TileKind, ActionKind>.Tile tile, SpritePixel pixel, int tx, int ty);
		public abstract WorldEntity<TileKind, ActionKind> SpawnObject(WorldChunk<TileKind, ActionKind> chunk, int index, ChunkSpawnClass kind);
		public abstract WorldEntity<TileKind, ActionKind> SpawnStairs(int targetFloor);
		public abstract void GetSpawnCountForChunk(WorldChunk<TileKind, ActionKind> chunk, out int insideCount, out int outsideCount);
		public virtual ChunkKey PickPositionForSpawn(WorldChunk<TileKind, ActionKind> chunk, List<ChunkKey> points, int index, ChunkSpawnClass spawnKind) {
			return _rndGen.RandomItem<ChunkKey>(points, true);
		} 
	}
}
