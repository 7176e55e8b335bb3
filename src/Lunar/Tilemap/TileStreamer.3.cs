using UnityEngine;

namespace Lunar.Tilemap
{
	public partial class TileStreamer
	{
		/// <summary>
		/// A world point (one unit per tile) as a tile 0..9 inside its chunk and that chunk's key on
		/// the current floor; -0.5 is tile 9 of chunk -1.
		/// </summary>
		public void GetLocalTileCoords(float worldX, float worldY, out int tx, out int ty, out ChunkKey key)
		{
			int globalX = Mathf.FloorToInt(worldX);
			int globalY = Mathf.FloorToInt(worldY);
			int cx, cy;
			GetChunkCoords(globalX, globalY, out cx, out cy);
			tx = globalX - cx * 10;
			ty = globalY - cy * 10;
			key = new ChunkKey(cx, cy, _currentFloor);
		}
	}
}
