using System;
using System.Collections.Generic;
using Lunar.Graphics;

namespace Lunar.Core {
	/// <summary>
	/// A cell of the spatial grid, in cells of SpatialGrid.cellSize world units.
	/// </summary>
	public struct SpatialKey : IEquatable<SpatialKey> {
		public int x;
		public int y;

		public SpatialKey(int x, int y) {
			this.x = x;
			this.y = y;
		}

		public bool Equals(SpatialKey other) {
			return x == other.x && y == other.y;
		}

		public override bool Equals(object obj) {
			return obj is SpatialKey && Equals((SpatialKey)obj);
		}

		public override int GetHashCode() {
			return x * 7919 + y;
		}
	}

	/// <summary>
	/// The cells an entity covers, from startKey to endKey inclusive; an inverted range covers none.
	/// </summary>
	public struct SpatialRange {
		public SpatialKey startKey;
		public SpatialKey endKey;
	}

	/// <summary>
	/// What a query callback returns: go on to the next entity.
	/// </summary>
	public enum SpatialIteration {
		Continue
	}

	/// <summary>
	/// Entities sorted into square cells by their box (position plus the entity's rect). A query
	/// visits every entity once, even one that spans several cells, by stamping its queryID.
	/// </summary>
	public class SpatialGrid {
		public const float cellSize = 4f;

		private Dictionary<SpatialKey, List<GameEntity>> _cells = new Dictionary<SpatialKey, List<GameEntity>>();
		private uint _queryID;

		private static SpatialKey GetKey(float x, float y) {
			return new SpatialKey((int)Math.Floor(x / cellSize), (int)Math.Floor(y / cellSize));
		}

		/// <summary>
		/// Puts the entity in the cells its box covers now, leaving the cells it covered before.
		/// </summary>
		public void UpdateEntity(GameEntity entity) {
			float x, y;
			entity.GetPosition(out x, out y);
			SpatialRange range;
			range.startKey = GetKey(x + entity._rectX1, y + entity._rectY1);
			range.endKey = GetKey(x + entity._rectX2, y + entity._rectY2);
			SpatialRange old = entity.Range;
			if (old.startKey.Equals(range.startKey) && old.endKey.Equals(range.endKey)) {
				return;
			}
			RemoveFromCells(entity, old);
			entity.Range = range;
			for (int j = range.startKey.y; j <= range.endKey.y; j++) {
				for (int i = range.startKey.x; i <= range.endKey.x; i++) {
					SpatialKey key = new SpatialKey(i, j);
					List<GameEntity> cell;
					if (!_cells.TryGetValue(key, out cell)) {
						cell = new List<GameEntity>();
						_cells[key] = cell;
					}
					cell.Add(entity);
				}
			}
		}

		public void DeleteEntity(GameEntity entity) {
			RemoveFromCells(entity, entity.Range);
			SpatialRange none;
			none.startKey = new SpatialKey(999, 999);
			none.endKey = new SpatialKey(-999, -999);
			entity.Range = none;
		}

		private void RemoveFromCells(GameEntity entity, SpatialRange range) {
			for (int j = range.startKey.y; j <= range.endKey.y; j++) {
				for (int i = range.startKey.x; i <= range.endKey.x; i++) {
					List<GameEntity> cell;
					if (_cells.TryGetValue(new SpatialKey(i, j), out cell)) {
						cell.Remove(entity);
					}
				}
			}
		}

		/// <summary>
		/// Visits the entities of type T in the cells the circle touches; when precise, only those
		/// whose position lies within radius of (x, y).
		/// </summary>
		public void IterateOnCircle<T>(float x, float y, float radius, bool precise, Func<T, SpatialIteration> callback) where T : GameEntity {
			Iterate<T>(x - radius, y - radius, x + radius, y + radius, (entity) => {
				if (precise) {
					float ex, ey;
					entity.GetPosition(out ex, out ey);
					if ((ex - x) * (ex - x) + (ey - y) * (ey - y) > radius * radius) {
						return SpatialIteration.Continue;
					}
				}
				return callback(entity);
			});
		}

		/// <summary>
		/// Visits the entities of type T whose box overlaps the view of the canvas's camera, at 16
		/// pixels per world unit.
		/// </summary>
		public void IterateOnCanvas<T>(GraphicCanvas canvas, Func<T, SpatialIteration> callback) where T : GameEntity {
			GameCamera cam = canvas.Camera;
			float x1 = cam.X;
			float y1 = cam.Y;
			float x2 = x1 + canvas.targetWidth / 16f;
			float y2 = y1 + canvas.targetHeight / 16f;
			Iterate<T>(x1, y1, x2, y2, (entity) => {
				float ex, ey;
				entity.GetPosition(out ex, out ey);
				if (ex + entity._rectX2 < x1 || ex + entity._rectX1 >= x2 || ey + entity._rectY2 < y1 || ey + entity._rectY1 >= y2) {
					return SpatialIteration.Continue;
				}
				return callback(entity);
			});
		}

		private void Iterate<T>(float x1, float y1, float x2, float y2, Func<T, SpatialIteration> callback) where T : GameEntity {
			uint query = ++_queryID;
			SpatialKey start = GetKey(x1, y1);
			SpatialKey end = GetKey(x2, y2);
			for (int j = start.y; j <= end.y; j++) {
				for (int i = start.x; i <= end.x; i++) {
					List<GameEntity> cell;
					if (!_cells.TryGetValue(new SpatialKey(i, j), out cell)) {
						continue;
					}
					for (int k = 0; k < cell.Count; k++) {
						GameEntity entity = cell[k];
						if (entity.queryID == query) {
							continue;
						}
						entity.queryID = query;
						T target = entity as T;
						if (target != null) {
							callback(target);
						}
					}
				}
			}
		}
	}
}
