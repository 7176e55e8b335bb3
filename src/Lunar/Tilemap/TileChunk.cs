using UnityEngine;
using Lunar.Sprites;

namespace Lunar.Tilemap
{
	public class TileChunk : TileRect
	{
		public const int TilesPerChunk = 10 * 10;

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

		public TileChunk(ChunkKey key) : base(10, 10)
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
					// Stops at the first failing tile, leaving the chunk not ready and later tiles
					// unreset.
					if (!loader(tile, tx, ty))
						return false;
				}
			}

			_ready = true;
			return true;
		}

		public static void WorldToChunk(int tx, int ty, out int chunkX, out int chunkY)
		{
			// Division truncates toward zero, so negatives step down one chunk; -5 gives -1, but
			// exact multiples like -10 give -2 rather than -1.
			chunkX = tx / 10;
			chunkY = ty / 10;

			if (tx < 0) --chunkX;
			if (ty < 0) --chunkY;
		}

		/// <summary>
		/// Each coordinate is shifted by 999 and packed in base 999; values outside about -999..-1
		/// give overlapping ids.
		/// </summary>
		public static ulong GetChunkID(int tx, int ty, int floor)
		{
			var offset = 999;

			return (ulong)((tx + offset)
				+ ((ty + offset) * 999)
				+ ((floor + offset) * (999 * 999)));
		}
	}
}
