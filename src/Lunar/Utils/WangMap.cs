namespace Lunar.Utils
{
	/// <summary>
	/// Grid of Wang tiles, stored row-major; every tile starts unplaced (tileID -1).
	/// </summary>
	public abstract class WangMap
	{
		protected int _width;
		protected int _height;
		protected WangTile[] tiles;
		protected System.Random rnd;

		public WangMap(int width, int height, int seed)
		{
			_width = width;
			_height = height;
			rnd = new System.Random(seed);
			tiles = new WangTile[width * height];
			for (int i = 0; i < tiles.Length; i++)
			{
				// -1 marks unplaced; a new WangTile would have tileID 0.
				tiles[i].tileID = -1;
			}
		}

		public int Width
		{
			get { return _width; }
		}

		public int Height
		{
			get { return _height; }
		}

		public int GetTileOffset(int x, int y)
		{
			// x is not checked against the width: x == width gives the first tile of the next row.
			return x + y * _width;
		}

		public void SetTileIDAt(int x, int y, int tileID)
		{
			tiles[GetTileOffset(x, y)].tileID = tileID;
		}

		public abstract WangTile GetTileAt(int x, int y);
	}
}
