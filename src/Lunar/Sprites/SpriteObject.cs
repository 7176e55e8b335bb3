/*
 * Models the two levels under a node: a SpriteObject holds named layers, and a SpriteLayer holds
 * tiles keyed by their id string. Each level hands Cache, Uncache, lookups and XML writing down to
 * the level below. Loading builds the levels top down and sets each object's and layer's size to
 * the largest width and height found beneath it. InitAsRenderTarget creates a single chain, object
 * "target", layer "target" and one tile, ending at the frame that wraps the given SpriteData.
 */
using System;
using System.Collections.Generic;


namespace Lunar.Sprites
{
	public class SpriteObject 
	{ 
		private SpriteNode _node;
		private string _name;
		private int _width;
		private int _height;

		private Dictionary<string, SpriteLayer> _layers = new Dictionary<string, SpriteLayer>();

		public SpriteObject(SpriteNode owner)
		{
			_node = owner;
		}

		public SpriteNode Node
		{
			get { return _node; }
		}

		public SpriteBank Bank
		{
			get { return Node.Bank; }
		}

		public override string ToString()
		{
			return Node.ToString() + "." + Name;
		}

		public void Cache()
		{
			foreach (var layer in _layers.Values) layer.Cache();
		}

        public void Uncache()
        {
            foreach (var layer in _layers.Values) layer.Uncache();
        }

		/// <summary>
		/// Returns whichever layer the dictionary enumerates first, or null when the object has no
		/// layers.
		/// </summary>
		public SpriteLayer firstLayer
		{
			get
			{
				foreach (var l in _layers.Values) return l;
				return null;
			}
		}

		public int LayerCount { get { return _layers.Count; } }
		public IEnumerable<SpriteLayer> Layers { get { return _layers.Values; } }
		public String Name { get { return _name; } }
		public int Width { get { return _width; } }
		public int Height { get { return _height; } }


		public SpriteFrame InitAsRenderTarget(int width, int height, SpriteData data)
		{
			_name = "target";
			var newLayer = new SpriteLayer(this);
			var result = newLayer.InitAsRenderTarget(width, height,data);
			// The layer is keyed by the name its InitAsRenderTarget just set, so that call has to
			// come before the insert.
			_layers[newLayer.Name] = newLayer;
			return result;
			        
		}


		public void Load(XML.XMLNode root)
		{
			_name = root.ReadString("name", string.Empty, false).ToLower();
			_width = 0;
			_height = 0;
			foreach (var node in root.Children)
			{
				if (node.Name.Equals("layer"))
				{
					var newLayer = new SpriteLayer(this);
					newLayer.Load(node);
					_layers[newLayer.Name] = newLayer;
					// Example: layers of 16x32 and 24x8 give an object of 24x32.
					this._width = Utils.MathUtils.Max(_width, newLayer.Width);
					this._height = Utils.MathUtils.Max(_height, newLayer.Height);
					continue;
				}
			}
		}

		public XML.XMLNode ToXML()
		{
			var result = new XML.XMLNode("object", string.Empty);
			result.AddValue("name", _name);
			foreach (var layer in _layers.Values) result.AddNode(layer.ToXML());
            return result;
		}

		public SpriteTile FindTile(string layerName, int tileNumber = 0)
		{
			

			var l = FindLayer(layerName);
			if (l == null) return null;
			return l.FindTile(tileNumber);
		}

        /// <summary>
        /// A missing layer or tile yields null, while an out-of-range frame number falls back to
        /// the tile's default frame.
        /// </summary>
        public SpriteFrame FindFrame(string layerName, int tileNumber = 0, int frameNumber = 0)
        {
            var l = FindLayer(layerName);
            if (l == null) return null;
            var t = l.FindTile(tileNumber);
            if (t == null) return null;
            return t.FindFrame(frameNumber);
        }

		public SpriteLayer FindLayer(string name)
		{
			

			// Layer names are lowercased when loaded and the query is lowercased too, so "Body"
			// and "body" find the same layer; a null name gives null.
			if (name == null) return null;
			name = name.ToLower();
			if (_layers.ContainsKey(name)) return _layers[name];
			return null;
		}
	}


	public class SpriteLayer
	{
		private SpriteObject _object;
		private string _name;
        private int _width;
        private int _height;

		private Dictionary<string, SpriteTile> _tiles = new Dictionary<string, SpriteTile>();
		public SpriteLayer(SpriteObject owner)
		{
			_object = owner;
		}



        public SpriteObject Object
        {
            get { return _object; }
        }

		public SpriteNode Node
		{
			get { return Object.Node; }
		}

		public SpriteBank Bank
		{
			get { return Node.Bank; }
		}

		public string Name
		{
			get { return _name; }
		}

		public int TileCount
		{
			get{ return _tiles.Count; }
		}

		public int Width
		{
			get { return _width; }
		}

		public int Height
		{
			get { return _height; }
		}

		public IEnumerable<SpriteTile> tiles 
		{ 
			get 
			{ 
				return _tiles.Values; 
			} 
		}

		public void Cache()
		{
			foreach (var tile in _tiles.Values) tile.Cache();
		}

        public void Uncache()
        {
            foreach (var tile in _tiles.Values) tile.Uncache();
        }

		public override string ToString()
		{
			return Object.ToString() + "." + Name;
		}

		/// <summary>
		/// Tile keys are the id strings from the XML, so 3 is looked up as "3"; unlike layer names,
		/// these are not lowercased.
		/// </summary>
		public SpriteTile FindTile(int id)
		{

			return FindTile(id.ToString());
		}

		public SpriteTile FindTile(string name)
		{
			

			if (_tiles.ContainsKey(name)) return _tiles[name];
			return null;
		}

		public SpriteFrame FindFrame(int tileNumber=0, int frameNumber=0)
		{
			var tile = FindTile(tileNumber);
            if (tile == null) return null;
            return tile.FindFrame(frameNumber);
		}

		public SpriteFrame InitAsRenderTarget(int width, int height,SpriteData data)
		{
			_name = "target";
			var newTile = new SpriteTile(this);
			var result = newTile.InitAsRenderTarget(width, height,data);
			// The tile is keyed by the name "0" that its InitAsRenderTarget sets, so FindTile(0)
			// reaches the render target tile.
			_tiles[newTile.Name] = newTile;
			return result;

		}

		public void Load(XML.XMLNode root)
		{
			// Get Name
			_name = root.ReadString("name", string.Empty, false).ToLower();

			// Get Tiles
			foreach (var node in root.Children)
			{
				if (node.Name.Equals("tile"))
				{
					var newTile = new SpriteTile(this);
					newTile.Load(node);
					_tiles[newTile.Name] = newTile;
					// Width and height only grow while tiles load; a tile smaller than an earlier
					// one leaves them unchanged.
					this._width = Utils.MathUtils.Max(_width, newTile.Width);
					this._height = Utils.MathUtils.Max(_height, newTile.Height);
					continue;
				}
			}
		}

		public XML.XMLNode ToXML()
		{
			var result = new XML.XMLNode("layer", string.Empty);
			result.AddValue("name", _name);
			foreach (var tile in _tiles.Values) result.AddNode(tile.ToXML());
			return result;
		}



	}

}
