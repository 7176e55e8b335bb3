/*
 * Holds one square chunk of tile groups under a chunk key, fills it through a loader callback, and
 * maps tile coordinates to chunk coordinates and chunk ids.
 */
using UnityEngine;
using Lunar.Core;
using Lunar.Sprites;

namespace Lunar.Tilemap
{
	public class TileChunk : TileRect
	{
		public const int TilesPerChunk = GameManager.ChunkSize * GameManager.ChunkSize;

		private ChunkKey _key;

		private bool _ready;
		public bool Ready
		{
			get { return _ready; }
		}

		public ChunkKey Key
		{
			get {
				return _key;
			}
		}

		public int X
		{
			get { return _key.X; }
		}

		public int Y
		{
			get { return _key.Y; }
		}

		public int Floor
		{
			get { return _key.Floor; }
		}

		public TileChunk(ChunkKey key) : base(GameManager.ChunkSize, GameManager.ChunkSize)
		{
			_key = key;
			_ready = false;
		}

		public bool Load(TileLoaderDelegate loader)
		{
			var w = GetWidth();
			var h = GetHeight();

			for (var ty = 0; ty < h; ty += 1) {
				for (var tx = 0; tx < w; tx += 1) {

					var tile = this.GetTileAt(tx, ty);
					if (tile == null)
						continue;

					tile.Reset();
					// The first failing loader call stops loading and leaves Ready false, with
					// earlier cells already filled.
					if (!loader(tile, tx, ty))
						return false;
				}
			}

			_ready = true;
			return true;
		}

		public static void WorldToChunk(int tx, int ty, out int chunkX, out int chunkY)
		{
			// Floor division, so -5 gives chunk -1 and -10 gives -1 as well.
			chunkX = Mathf.FloorToInt(tx / (float)GameManager.ChunkSize);
			chunkY = Mathf.FloorToInt(ty / (float)GameManager.ChunkSize);
		}

		/// <summary>
		/// Each coordinate is shifted by 999 and packed in base 1999, so -999..999 give distinct ids.
		/// </summary>
		public static ulong GetChunkID(int tx, int ty, int floor)
		{
			var offset = 999L;

			// For (0, 0, 0) this gives 999 + 999 * 1999 + 999 * 1999 * 1999 = 3994002999.
			return (ulong)((tx + offset)
				+ ((ty + offset) * 1999)
				+ ((floor + offset) * (1999 * 1999)));
		}
	}
}
