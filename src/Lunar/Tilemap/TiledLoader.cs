/*
 * Reads a map XML resource with map, properties, layer and objectgroup nodes, and decodes each
 * tile layer's base64 data into a TiledLayer of per-tile records. Load drives the process by
 * calling the virtual hooks in this order: OnStartLoad, OnLoadProperty for each property,
 * OnResetTile and OnLoadTile from inside TiledLayer.LoadTiles, then OnFinishLoad. Subclasses
 * override these hooks to react to the data. ConvertToChunk then copies the loaded layers into a
 * TileChunk, so it yields an empty chunk unless Load has already stored at least one layer.
 */
using Lunar.Core;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.XML;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Tilemap
{
	public class TiledLayer
	{
		private TiledLoader _owner;
		private string _name;
		private TiledTile[] _tiles;
		private int _width;
		private int _height;

		public TiledLayer(string name, TiledLoader owner)
		{
			_name = name;
			_owner = owner;
		}

		public string Name
		{
			get { return _name; }
		}

		public int Width
		{
			get { return _width; }
		}

		public int Height
		{
			get { return _height; }
		}

		/// <summary>
		/// Goes through OFS, so coordinates outside the layer read the nearest edge tile instead of
		/// throwing.
		/// </summary>
		public void GetTileAt(int x, int y, out TiledTile tile)
		{
			int ofs = OFS(x, y);

			tile = _tiles[ofs];
    	}
		/// <summary>
		/// Pulls each coordinate into 0..size-1. With a width of 20, i = 25 becomes 19 and i = -3
		/// becomes 0.
		/// </summary>
		protected void ClampCoords( ref int i, ref int j)
		{
			if (i < 0)
			{
				i = 0;
			}
			else if (i >= Width)
			{
				i = _width - 1;
			}
			if (j < 0)
			{
				j = 0;
			}
			else if (j >= Height)
			{
				j = _height - 1;
			}
		}
		public int OFS(int x, int y)
		{
			ClampCoords(ref x, ref y);
			return (x + y * _width);
		}

		/// <summary>
		/// Both positions are clamped first, so comparing an off-map position compares the edge
		/// tile. Only tileID is compared; the flip flags are ignored.
		/// </summary>
		public bool TileCompare(int x1, int y1, int x2, int y2)
		{
			int ofs1 = OFS(x1, y1);
			int ofs2 = OFS(x2, y2);
			if (_tiles[ofs1].tileID != _tiles[ofs2].tileID)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Only base64 data is read, and it is always decompressed; any other encoding logs an
		/// error, leaves the tiles unread and returns false.
		/// </summary>
		public bool LoadTiles(XMLNode baseLayer)
		{
			Debug.Log("Loading tile layer: " + baseLayer.ReadString("name", string.Empty));
			_width = baseLayer.ReadInt("width", 0);
			_height = baseLayer.ReadInt("height", 0);

			XMLNode node = baseLayer.GetNode("data");
			// The attribute is lowercased before the switch, so "Base64" and "BASE64" also match.
			// A missing attribute gives an empty string, which takes the error branch.
			string encodingType = node.ReadString("encoding", "").ToLower();
			byte[] rawData = null;
			switch (encodingType)
			{
				case "base64":
					{
						{
							rawData = DataUtility.Base64Decode(node.Value);
							rawData = DataUtility.Decompress(rawData, true);
						}
					}
					break;
				default:
					Debug.LogError("Layer encoding not supported: " + encodingType);
					return false;
			}
			// The array and the OnResetTile pass happen only when _tiles is still null. On a later
			// call the existing array is kept and its entries are overwritten in place.
			if (_tiles == null)
			{
				_tiles = new TiledTile[_width * _height];
				for (int i = 0; i < _tiles.Length; i++)
				{
					int x = (i % _width);
					int y = (i / _width);
					_owner.OnResetTile( this, x, y, ref _tiles[i]);
				}
			}

			int tilesRead = 0;
			int x2 = 0;
			int y2 = 0;
			// Each tile takes four bytes, consumed in row-major order: x2 runs across a row and
			// wraps to the next y2 at _width.
			while (tilesRead < _width * _height)
			{
				byte value1 = rawData[tilesRead * 4 + 0];
				byte value2 = rawData[tilesRead * 4 + 1];
				byte value3 = rawData[tilesRead * 4 + 2];
				byte flags = rawData[tilesRead * 4 + 3];
				int ofs = OFS(x2, y2);
				// The first three bytes form a little-endian ID; bytes 05 01 00 give 5 | 1<<8 =
				// 261. Only the low byte, 5, is kept in the record, while OnLoadTile receives the
				// full 261. A fourth byte of 0x80 sets only flipHorizontal.
				int tileID = (value1 | (value2 << 8) | (value3 << 16));
				_tiles[ofs].tileID = (byte)tileID;
				_tiles[ofs].flipHorizontal = ((flags & 128) != 0);
				_tiles[ofs].flipVertical = ((flags & 64) != 0);
				_tiles[ofs].flipDiagonal = ((flags & 32) != 0);

				_owner.OnLoadTile( this, x2, y2, ofs, tileID, flags, ref _tiles[ofs]);
				tilesRead++;
				x2++;
				if (x2 >= _width)
				{
					x2 = 0;
					y2++;
				}
			}
			return true;
		}
	}
	public class TiledLoader
	{
		private Dictionary<string, TiledLayer> _layers = new Dictionary<string, TiledLayer>();

		public TiledLoader()
		{

		}
		/// <summary>
		/// Takes the size from whichever layer the dictionary enumerates first, and gives 0 when no
		/// layer has been stored.
		/// </summary>
		public int Width
		{
			get {
				foreach( TiledLayer layer in _layers.Values)
				{
					return layer.Width;
				}
				return 0;
			}
		}
		public int Height
		{
			get
			{
				foreach (TiledLayer layer in _layers.Values)
				{
					return layer.Height;
				}
				return 0;
			}
		}

		public TiledLayer GetLayer( string name)
		{
			if (_layers.ContainsKey(name))
			{
				return _layers[name];
			}
			return null;
		}

		public virtual void OnLoadProperty(string name, string value)
		{

		}

		protected virtual void OnLoadObject(int x, int y, int w, int h, string type, XMLNode node)
		{

		}

		public virtual void OnResetTile( TiledLayer layer, int x, int y, ref TiledTile tile)
		{
			
		}
		public virtual void OnLoadTile( TiledLayer layer, int x, int y, int ofs, int tileID, byte flags, ref TiledTile tile)
		{

		}
		public virtual void OnStartLoad()
		{

		}

		public virtual void OnFinishLoad()
		{

		}
		/// <summary>
		/// Returns false only when the resource cannot be read. Layers that fail to decode are left
		/// out, but the load still reports true.
		/// </summary>
		public bool Load(string mapName)
		{
			XMLNode root = XMLReader.ReadFromResources(mapName);
			if (root == null)
			{
				Debug.LogError("Could not find tilemap: " + mapName);
				return false;
			}

			OnStartLoad();
			root = root.GetNode("map");

			XMLNode properties = root.GetNode("properties");
			if (properties != null)
			{
				foreach (XMLNode node in properties.Children)
				{

					// Property names are lowercased before being passed to OnLoadProperty; values
					// are passed unchanged.
					string name = node.ReadString("name", string.Empty).ToLower();
					string value = node.ReadString("value", string.Empty);

					OnLoadProperty(name, value);

				}
			}
			// Layer nodes are only walked when the map has at least one layer child. Object groups
			// are then skipped and other node types ignored.
			XMLNode layer = root.GetNode("layer");
			if (layer != null)
			{
				foreach (XMLNode child in root.Children)
				{
					if (child.Name.Equals("objectgroup"))
					{
						continue;
					}
					if (child.Name.Equals("layer"))
					{
						// Layers are keyed by lowercased name, so a later layer with the same name
						// replaces an earlier one.
						string name = child.ReadString("name", string.Empty).ToLower();
						TiledLayer newLayer = new TiledLayer(name, this);
						if (newLayer.LoadTiles(child))
						{
							_layers[name] = newLayer;
						}
						continue;
					}
				}
			}
			OnFinishLoad();
			return true;
		}

		protected void LoadObjectLayer(XMLNode root, int pass)
		{
			string layerName = root.ReadString("name", string.Empty);
			Debug.Log("Loading object layer: " + layerName);
			foreach (XMLNode section in root.Children)
			{
				if (!section.Name.Equals("object"))
				{
					continue;
				}
				XMLNode properties = section.GetNode("properties");

				if (properties == null)
				{
					continue;
				}
				string type = string.Empty;
				int x = section.ReadInt("x", 0);
				int y = section.ReadInt("y", 0);
				int w = section.ReadInt("width", 0);
				int h = section.ReadInt("height", 0);
				// Pixel positions and sizes are divided by 128 with integer division, so 300
				// becomes 2 and anything below 128 becomes 0.
				x /= 128;
				y /= 128;
				w /= 128;
				h /= 128;

				OnLoadObject(x, y, w, h, type, section);
			}
		}

		/// <summary>
		/// Stacks one piece per map layer on every tile of the chunk that lies inside the map, all
		/// using the terrain sprite's base layer; chunk tile (i, j) is map tile key * 10 + (i, j).
		/// </summary>
		public TileChunk ConvertToChunk(ChunkKey key)
		{

			TileChunk chunk = new TileChunk(key);
			for ( int j = 0; j< chunk.GetHeight(); j++)
			{
			for (int i = 0; i < chunk.GetWidth(); i++)
			{
					int mapX = key.X * GameManager.ChunkSize + i;
					int mapY = key.Y * GameManager.ChunkSize + j;
					// The bounds come from the loader's Width and Height, which belong to the
					// first layer. A layer with other dimensions is still read through its clamped
					// GetTileAt.
					if (mapX < 0 || mapY < 0 || mapX >= Width || mapY >= Height)
						continue;
					TileGroup group = chunk.GetTileAt(i, j);

					// Pieces are added in dictionary enumeration order, giving one piece per
					// stored layer in each group.
					foreach (TiledLayer layer in _layers.Values )
					{
						// The terrain sprite is looked up again for every layer of every tile.
						// Only its "base" layer, the tile ID and the two flips are copied;
						// diagonal flips are not.
						SpriteObject terrain = SpriteBank.Instance.FindSprite("terrain");

						TilePiece tile = new TilePiece(terrain.FindLayer("base"));
						TiledTile source;
						layer.GetTileAt(mapX, mapY, out source);
						tile.tileID = source.tileID;
						tile.FlipHorizontal = source.flipHorizontal;
						tile.FlipVertical = source.flipVertical;
						group.AddPiece(tile);
					}
				}
			}
			return chunk;
		}

	}
}
