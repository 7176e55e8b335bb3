/*
 * Records visited chunks as a set of chunk keys; lookups take coordinates, a key, or a key plus an
 * offset, which the map uses to test neighbours of a chunk.
 */
using System;
using System.Collections.Generic;
using Lunar.Utils;
using Lunar.Tilemap;
using Lunar.Core;

namespace Lunar.Gameplay {


	public class WorldExploration {
		
		private HashSet<ChunkKey> _visited = new HashSet<ChunkKey>();
		
		public WorldExploration() {
		}

		public bool WasVisited(int x, int y, int floor) {
			return WasVisited(new ChunkKey(x, y, floor));
		}
		
		public bool WasVisited(ChunkKey key, int ofsX, int ofsY) {
			return WasVisited(new ChunkKey(key.X + ofsX, key.Y + ofsY, key.Floor));
		}
		
		public bool WasVisited(ChunkKey key) {
			return _visited.Contains(key);
		}

		/// <summary>
		/// Visiting a chunk twice has no further effect.
		/// </summary>
		public void Visit(ChunkKey key) {
			if (WasVisited(key))
				return;
			_visited.Add(key);
		}
	}

}
