using System.Collections.Generic;

namespace Lunar.Core {
	/// <summary>
	/// A cell of the spatial grid.
	/// </summary>
	public struct SpatialKey {
		public int x;
		public int y;

		public SpatialKey(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// The cells an entity covers, from startKey to endKey.
	/// </summary>
	public struct SpatialRange {
		public SpatialKey startKey;
		public SpatialKey endKey;
	}

	/// <summary>
	/// The entities of a world, kept for queries.
	/// </summary>
	public class SpatialGrid {
		protected HashSet<GameEntity> _entities = new HashSet<GameEntity>();

		public void UpdateEntity(GameEntity entity) {
			_entities.Add(entity);
		}

		public void DeleteEntity(GameEntity entity) {
			_entities.Remove(entity);
		}
	}
}
