/*
 * Abstract base for a generated world, holding zones, per-floor tile buffers, a chunk lookup, a
 * spatial grid and a tile streamer. The constructor gives the streamer the subclass's LoadChunk as
 * its callback and runs Rebuild, which clears all state and regenerates in a fixed order: the
 * subclass adds zones, one floor per used floor number is created and sized, zones run two passes,
 * floors prepare their tiles, then zones run two more passes. Reset recreates only the grid and
 * reruns the last pass. WorldWangset maps a chunk's tile and variation IDs to a frame of the
 * "wang" sprite.
 */
using System.Collections.Generic;
using Lunar.Utils;
using Lunar.Tilemap;
using Lunar.Sprites;
using Lunar.Core;

namespace Lunar.Gameplay {
	public abstract class World<TileKind, ActionKind> {
		
		/// <summary>
		/// The modifier edits a copy by ref; ModifyTileAt writes it back.
		/// </summary>
		public delegate void TileModifierDelegate(ref WorldChunk<TileKind, ActionKind>.Tile tile);
		
		private SpatialGrid _grid;
		private PlayerInstance _playerInstance;
		private TileStreamer _streamer;
		private List<WorldZone<TileKind, ActionKind>> _zones = new List<WorldZone<TileKind, ActionKind>>();
		
		private Dictionary<ChunkKey, WorldChunk<TileKind, ActionKind>> _chunks = new Dictionary<ChunkKey, WorldChunk<TileKind, ActionKind>>();
		private Dictionary<int, WorldFloor<TileKind, ActionKind>> _floors = new Dictionary<int, WorldFloor<TileKind, ActionKind>>();
		
		public World(PlayerInstance playerInstance) {
			_playerInstance = playerInstance;
			_streamer = new TileStreamer(LoadChunk);
			// Rebuild runs from this base constructor, so a subclass's own constructor body has
			// not yet run when RebuildZones is first called.
			Rebuild();
		}
		
		public IEnumerable<WorldZone<TileKind, ActionKind>> Zones {
			get {
				return _zones;
			}
		}
		
		public SpatialGrid grid {
			get {
				return _grid;
			}
		}

		public PlayerInstance playerInstance {
			get {
				return _playerInstance;
			}
		}
		
		public PlayerState playerState {
			get {
				return playerInstance.State;
			}
		}

		public TileStreamer streamer {
			get {
				return _streamer;
			}
		}

		protected abstract bool LoadChunk(TileChunk chunk);
		protected abstract void RebuildZones();
		/// <summary>
		/// Called by WorldFloor.GenerateSpawns for each interior tile, with adjCount the number of
		/// its 8 neighbours of the same kind (0 to 8).
		/// </summary>
		public abstract void PrepareTile(int x, int y, ref WorldChunk<TileKind, ActionKind>.Tile tile, int adjCount);

		/// <summary>
		/// Returns null for a floor number no zone uses.
		/// </summary>
		public WorldFloor<TileKind, ActionKind> GetFloor(int floor) {
			if (_floors.ContainsKey(floor)) {
				return _floors[floor];
			}
			return null;
		}
		
		public void AddZone(WorldZone<TileKind, ActionKind> zone) {
			_zones.Add(zone);
		}
		
		public void Rebuild() {
			
			_grid = new SpatialGrid();
			_chunks.Clear();
			_floors.Clear();
			// Zones are cleared too, so RebuildZones must add them again through AddZone.
			_zones.Clear();
			
			// rebuild all the zone areas first
			RebuildZones();

			// create all the floor buffers
			foreach (var zone in Zones) {
				// One floor per distinct zone floor number; later zones on the same floor reuse
				// it.
				if (!_floors.ContainsKey(zone.Floor)) {
					_floors[zone.Floor] = new WorldFloor<TileKind, ActionKind>(this, zone.Floor);
				}
			}
			
			// this will only create the correct sized tile-planes
			foreach (var floor in _floors.Values) {
				// Each floor gets the full zone list and filters it by its own number.
				floor.GenerateTiles(_zones);
			}
			
			// first pass of the zone generation
			foreach (var zone in Zones) {
				zone.GenerateFirstPass();
			}
			
			// second pass
			foreach (var zone in Zones) {
				// Every zone finishes its first pass before any zone starts the second.
				zone.GenerateSecondPass();
			}
			
			// this will just set all the tiles for the floors
			foreach (var floor in _floors.Values) {
				// Neighbour counts read the tiles written by the zone passes, so this must follow
				// the second pass.
				floor.GenerateSpawns(_zones);
			}

			// third pass, we have all the spawns setup now
			foreach (var zone in Zones) {
				zone.GenerateThirdPass();
			}

			// fourth pass
			foreach (var zone in Zones) {
				zone.GenerateFourthPass();
			}
		}
		
		public void ModifyTileAt(int x, int y, int floor, TileModifierDelegate modifier) {
			// Read-modify-write; on a missing floor the default tile is modified and then dropped
			// by SetTileAt.
			WorldChunk<TileKind, ActionKind>.Tile value = GetTileAt(x, y, floor);
			modifier(ref value);
			SetTileAt(x, y, floor, value);
		}
		
		public WorldChunk<TileKind, ActionKind>.Tile GetTileAt(int x, int y, int floor) {
			if (_floors.ContainsKey(floor)) {
				return _floors[floor].GetTileAt(x, y);
			}
			return new WorldChunk<TileKind, ActionKind>.Tile();
		}
		
		public void SetTileAt(int x, int y, int floor, WorldChunk<TileKind, ActionKind>.Tile value) {
			if (_floors.ContainsKey(floor)) {
				// The stored position is always overwritten with the given coordinates.
				value.position = new ChunkKey(x, y, floor);
				_floors[floor].SetTileAt(x, y, value);
			}
		}
		
		public void SetChunkAt(ChunkKey key, WorldChunk<TileKind, ActionKind> chunk) {
			// Replaces any chunk already stored under the key.
			_chunks[key] = chunk;
		}
		
		public WorldChunk<TileKind, ActionKind> GetChunkAt(int i, int j, int floor) {
			return GetChunkAt(new ChunkKey(i, j, floor));
		}

		/// <summary>
		/// Chunks, floors and zones are kept; only the grid is new and the fourth pass reruns.
		/// </summary>
		public void Reset() {
			_grid = new SpatialGrid();
			foreach (var zone in Zones) {
				zone.GenerateFourthPass();
			}
		}
		
		public WorldChunk<TileKind, ActionKind> GetChunkAt(ChunkKey key) {
			if (_chunks.ContainsKey(key)) {
				return _chunks[key];
			}
			return null;
		}
		
		public abstract bool isSolidPosition(float newX, float newY, int floor, bool flying);
	}
	
	public static class WorldWangset {
		private static SpriteLayer wangLayer;
		
		public static SpriteFrame GetFrame(int tileID, int variationID) {
			// The layer is looked up on the first call and reused afterwards.
			if (wangLayer == null) {
				SpriteObject wang = SpriteBank.Instance.FindSprite("wang");
				wangLayer = wang.FindLayer("base");
			}
		
			// Sixteen tiles per variation: tile 5 with variation 2 gives index 37.
			int index = tileID + variationID * 16;
			
			SpriteTile spriteTile = wangLayer.FindTile(index);
			if (spriteTile == null)
				return null;
			return spriteTile.FindFrame(0);
		}
	}
}
