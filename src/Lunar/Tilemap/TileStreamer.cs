using Lunar.Core;
using Lunar.XML;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Tilemap
{

	public partial class TileStreamer
	{
		public ITileStreamerListener listener;
		protected int _currentFloor;

		private Dictionary<ChunkKey, TileChunk> _chunks = new Dictionary<ChunkKey, TileChunk>();

		//Private data

		//Last read position
		private Vector2 lastPos = Vector2.zero;

		//World data
		ChunkKey currentPos;

		//Current chunk position
		protected TileChunk _centerChunk;
		private int _currentX;
		private int _currentY;

		//Loader callback
		private System.Func<TileChunk, bool> _loader;

		/// <summary>
		/// The loader fills a chunk and reports whether it is ready.
		/// </summary>
		public TileStreamer(System.Func<TileChunk, bool> loader)
		{
			_loader = loader;
		}

		//Floor data
		private int lastFloor;
		public int currentFloor
		{
			set { ChangeFloor(value); }
			get { return _currentFloor; }
		}


		/// <summary>
		/// Map lookup
		/// </summary>
		public TileChunk currentChunk
		{
			get
			{
				return _centerChunk;
			}
		}
		/// <summary>
		/// The centre chunk is returned directly when cached; every other offset goes through the
		/// chunk cache and creates and loads a chunk if it is missing.
		/// </summary>
		public TileChunk GetRelativeChunk(int ofsX, int ofsY)
		{
			if(ofsX == 0 && ofsY == 0)
			{
				if(currentChunk != null)
				{
					return currentChunk;
				}
			}
			ChunkKey key = new ChunkKey( currentX + ofsX, currentY + ofsY, _currentFloor);
			return LoadChunk(key);
		}
		public TileChunk GetRelativeChunk(ChunkKey key, int ofsX, int ofsY)
		{
			key = new ChunkKey(key.X + ofsX, key.Y + ofsY, key.Floor);
			return LoadChunk(key);
		}

		public int currentX
		{
			get { return _currentX; }
		}
		public int currentY
		{
			get { return _currentY; }
		}

		public ChunkKey currentKey
		{
			get
			{
				return new ChunkKey(_currentX, _currentY, _currentFloor);
			}
		}
		private bool _ready = false;

		/**
		 * Load tile chunk into memory
		 */
		public bool LoadChunk(TileChunk chunk)
		{
			return _loader( chunk);
		}

		public void WarpToEntity(GameEntity entity)
		{
			float tx, ty;
			entity.GetPosition(out tx, out ty);
			WarpToPosition(tx, ty);
		}
		public void WarpToPosition(float x, float y)
		{
			int tx, ty;
			ChunkKey key;

			GetLocalTileCoords(x,y, out tx, out ty, out key);
			WarpToChunk(key);
		}
		public void WarpToChunk(ChunkKey key)
		{
			WarpToChunk(key.X, key.Y);
		}
			/// <summary>
			/// Clears _centerChunk and moves the position without loading or notifying; the next
			/// Update reloads the centre chunk and notifies the listener.
			/// </summary>
			public void WarpToChunk(int cx, int cy)
		{
			if (cx == _currentX && cy == _currentY && _ready)
			{
				return;
			}
			_centerChunk = null;
			_ready = false;
			_currentX = cx;
			_currentY = cy;


		}
		/// <summary>
		/// Main function that determines when a new chunk has to be created. Chunks will only be created as necessary. 
		/// </summary>
		public void Update(int newPosX, int newPosY)
		{
			if (!_ready
				|| newPosX != _currentX
				|| newPosY != _currentY
				|| lastFloor != _currentFloor)
			{
				_ready = true;
				lastFloor = _currentFloor;

				//Relative position
				_currentX = newPosX;
				_currentY = newPosY;

				_centerChunk = LoadChunk(new ChunkKey(_currentX, _currentY, _currentFloor) );
				Debug.Log("Changed chunk to " + _currentX + ", " + _currentY + " (Floor " + _currentFloor + ")");
				if (listener != null)
				{
					listener.OnChunkChange();
				}
			}
		}

		public TileChunk GetChunk( ChunkKey key)
		{ 
			if(_chunks.ContainsKey( key))
			{
				return _chunks[key];
			}
			return null;
		}

		public bool IsChunkLoaded(ChunkKey key)
		{
			return GetChunk(key) != null;
		}
		/// <summary>
		/// Chunks are cached per key, so later calls for the same key return the same object until
		/// Clear.
		/// </summary>
		private TileChunk LoadChunk(ChunkKey key)
		{
			TileChunk chunk;
			if ( key.X == 4 && key.Y == 5 && key.Floor == -1)
			{
				key.X.ToString();
			}
			chunk = GetChunk(key);
			if (chunk != null)
			{
				return chunk;
			}

			chunk = CreateChunk(key);
			if( chunk == null)
			{
				return null;
			}
			_chunks[key] = chunk;
			LoadChunk(chunk);

			return chunk;
		}
		public void Clear()
		{
			_chunks.Clear();
			_ready = false;
		}


		/// <summary>
		/// Floors negative coordinates, so -5 and -10 both map to chunk -1.
		/// </summary>
		public ChunkKey WorldPosToChunkPos(int posX, int posY)
		{
			int ix, iy;
			TileChunk.WorldToChunk(posX, posY, out ix, out iy);
			return new ChunkKey(ix, iy, currentFloor);
		}

		//
		// Data retrieval
		//
		public void GetChunkCoords( int tx, int ty, out int cx, out int cy)
		{
			TileChunk.WorldToChunk(tx, ty, out cx, out cy);
		}
		public float GetTileWeight(int tx, int ty, int floor)
		{
			int cx, cy;
			GetChunkCoords(tx, ty, out cx, out cy);
			TileChunk chunk = LoadChunk(new ChunkKey(cx, cy, floor));
			if (chunk == null)
			{
				return -1.0f;
			}
			tx -= GameManager.ChunkSize * chunk.X;
			ty -= GameManager.ChunkSize * chunk.Y;

			return chunk.GetTileWeight(tx, ty);
		}

		public void ChangeFloor(int floorLevel)
		{
			if (_currentFloor == floorLevel)
			{
				return;
			}
			_currentFloor = floorLevel;
		}
		protected TileChunk CreateChunk( ChunkKey key )
		{
			return new TileChunk( key);
		}

		public Vector2 ConvertScreenToWorld( Vector2 screenPos)
		{
			Debug.LogError("FIXME");
			return Vector2.zero;
		}
		public Vector2 ConvertChunkToWorld(TileChunk chunk, int x, int y)
		{
			return new Vector2(x + (chunk.X - currentX) * GameManager.ChunkSize, y + (chunk.Y - currentY) * GameManager.ChunkSize);
		}

		/// <summary>
		/// Get tile at absolute position
		/// </summary>
		public TileGroup GetTile(int tx, int ty)
		{
			int x, y;
			GetChunkCoords(tx, ty, out x, out y);
			ChunkKey key = new ChunkKey(x, y, _currentFloor);
			TileChunk chunk = GetChunk(key);
			if (chunk == null)
			{
				return null;
			}
			tx -= x * GameManager.ChunkSize;
			ty -= y * GameManager.ChunkSize;
			return chunk.GetTileAt(tx, ty);
		}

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
			tx = globalX - cx * GameManager.ChunkSize;
			ty = globalY - cy * GameManager.ChunkSize;
			key = new ChunkKey(cx, cy, _currentFloor);
		}

		/// <summary>
		/// Convert a world space point into a global tile position
		/// </summary>
		public void GetGlobalTileCoords(float worldX, float worldY, out int tx, out int ty)
		{
			ChunkKey key;
			GetLocalTileCoords(worldX, worldY, out tx, out ty, out key);
			tx += key.X * GameManager.ChunkSize;
			ty += key.Y * GameManager.ChunkSize;
		}

		public ChunkKey GetChunkKeyFromGlobalCoords(float worldX, float worldY)
		{
			int tx, ty;
			ChunkKey key;
			GetLocalTileCoords(worldX, worldY, out tx, out ty, out key);
			return key;
		}
	}
}
