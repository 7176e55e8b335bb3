/*
 * Holds the lowest levels of the sprite tree: a tile owns an ordered list of frames, whose index
 * is their number, and named animations that play those frames on a timeline. Each frame points to
 * a SpriteData holding the actual pixels, plus an offset. Cache asks the bank singleton for an
 * atlas area for that data, and Uncache marks the area Discard so the next atlas rebuild drops it.
 * An animation is a list of SpriteFrameReference entries whose start and end times accumulate from
 * per-frame millisecond durations as they load, and CalculateFrameNumber turns a time into a frame
 * number through them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lunar.Graphics;


namespace Lunar.Sprites
{
	public class SpriteTile
	{
		private SpriteLayer _layer;
		/// <summary>
		/// The frame FindFrame returns for any out-of-range number; it is null unless a frame was
		/// marked default or the tile is a render target.
		/// </summary>
		private SpriteFrame _defaultFrame;
		private string _name;
        protected int _width;
        protected int _height;
		private int _advanceX;
		private bool _transparent;
        protected bool _hasSecondChannel;
        protected bool _hasThirdChannel;
        protected bool _hasFourthChannel;

		private List<SpriteFrame> _frames = new List<SpriteFrame>();
		private Dictionary<string,SpriteAnimation> _animations = new Dictionary<string,SpriteAnimation>();


		public SpriteTile(SpriteLayer owner)
		{
            _layer = owner;
        }

		public SpriteLayer Layer
		{
			get { return _layer; }
		}

		public SpriteObject Object
		{
			get { return Layer.Object; }
		}

		public SpriteNode Node
		{
			get { return Object.Node; }
		}

		public SpriteBank Bank
		{
			get { return Node.Bank; }
		}

		public string Name { get { return _name; } }

		public override string ToString()
		{
			return Layer.ToString() + "." + Name;
		}

        public void Cache()
        {
            for (var i = 0; i < _frames.Count; i++)
            {
                _frames[i].Cache();
            }
        }

        public void Uncache()
        {
            for (var i = 0; i < _frames.Count; i++)
            {
                _frames[i].Uncache();
            }
        }

        public IEnumerable<SpriteFrame> Frames { get { return _frames ; } }
		public int FrameCount { get { return _frames.Count; } }
		public int Width { get { return _width; } }
		public int Height { get { return _height; } }
		public int AdvanceX { get { return _advanceX; } }
		public bool Transparent { get { return _transparent; } }
        public bool HasSecondChannel { get { return _hasSecondChannel; } }
        public bool HasThirdChannel { get { return _hasThirdChannel; } }
        public bool HasFourthChannel { get { return _hasFourthChannel; } }


		public SpriteFrame InitAsRenderTarget(int width, int height, SpriteData data)
		{
            _name = "0";
            this._width = width;
            this._height = height;
			_transparent = false;
			_advanceX = width;
            var newFrame = new SpriteFrame(this, 0);
			newFrame.InitAsRenderTarget(width, height,data);
            _frames.Add(newFrame);
            _defaultFrame = newFrame;
			return newFrame;

		}


		public void Load(XML.XMLNode root)
		{
			// Get Name
			_name = root.ReadString("id", string.Empty, false);
            _transparent = root.ReadBool("alpha", false, false);
			_width = root.ReadInt("width",0,false);
			_height = root.ReadInt("height",0,false);
            _hasSecondChannel = root.ReadBool("secondChannel", false, false);
            _hasThirdChannel = root.ReadBool("thirdChannel", false, false);
            // The key is spelled "forthChannel" in both Load and ToXML, so files written here read
            // back.
            _hasFourthChannel = root.ReadBool("forthChannel",false, false);
            // xadvance defaults to the width, so it must be read after _width; other missing
            // attributes fall back to false or 0.
            _advanceX = root.ReadInt("xadvance", _width, false);
            _defaultFrame = null;
            

			// Get Frames and Animations
            foreach (var node in root.Children)
			{
				if (node.Name.Equals("frame"))
				{
                    // The frame number is the frame's position in _frames, so frames keep the
                    // order of the XML.
                    var newFrame = new SpriteFrame(this,_frames.Count);
                    newFrame.Load(node);
                    _frames.Add(newFrame);
                    // If several frames are flagged default, the last one wins.
                    if (node.ReadBool("default",false,false))
                    {
                        _defaultFrame = newFrame;
                        
                    }
					continue;
				}
				
				if (node.Name.Equals("animation"))
				{
                    var newAnim = new SpriteAnimation(this);
                    newAnim.Load(node);
                    _animations[newAnim.Name] = newAnim;
					continue;
				}
			}
		}

		public XML.XMLNode ToXML()
		{
			var result = new XML.XMLNode("tile", string.Empty);
            result.AddValue("id", _name);
            result.AddValue("width", _width);
            result.AddValue("height", _height);
            result.AddValue("xadvance", AdvanceX.ToString());
            result.AddValue("alpha", _transparent.ToString());
            result.AddValue("secondChannel", _hasSecondChannel.ToString());
            result.AddValue("thirdChannel", _hasThirdChannel.ToString());
            result.AddValue("forthChannel", _hasFourthChannel.ToString());

			foreach (var anim in _animations.Values) result.AddNode(anim.ToXML());
            // AddNode returns the added frame node, which then gets the default flag that Load
            // reads back.
            foreach (var frame in _frames) result.AddNode(frame.ToXML()).AddValue("default", (frame == _defaultFrame).ToString());
			return result;
		}

		public int CalculateFrameNumber(float currentTime, float animationDuration, bool loop, bool reverse = false)
		{
			var fc = _frames.Count;
			// With zero or one frame the result is always 0.
			if (fc <= 1) return 0;

			// Each frame lasts animationDuration seconds and the sequence wraps: time 2.5 with
			// duration 0.5 gives 5 whole steps, which with 4 frames is frame 1.
			var cycles = currentTime / animationDuration;
            return ((int)cycles) % fc;
		}

        public int CalculateFrameNumber(float currentTime, SpriteAnimation animation, bool loop, bool reverse = false)
        {
            // Time is folded into one pass of the animation, then the reference whose [start, end)
            // window holds it gives the frame number. With durations of 100 and 200 ms the windows
            // are [0, 0.1) and [0.1, 0.3), so time 0.45 folds to 0.15 and picks the second
            // reference.
            var time = currentTime % animation.Duration;

            foreach (var frame in animation.Frames)
            {
                if (time >= frame.StartTime && time < frame.EndTime) return frame.Number;
            }

            // No window matched, as with an animation that has no frames; FindFrame turns -1 into
            // the default frame.
            return -1;
        }

		public SpriteFrame FindFrame(int number)
		{
            if (number < 0 || number >= _frames.Count) return _defaultFrame;
            return _frames[number];
        }

        public SpriteAnimation FindAnimation(string name)
        {
            
            if (_animations.ContainsKey(name)) return _animations[name];
            return null;
        }
    }

	public class SpriteFrame
	{
		private SpriteTile _tile;

		/// <summary>
		/// The frame's position in its tile's frame list; a render target frame gets 0.
		/// </summary>
		public int ID;
		private int _x;
		private int _y;
		public bool flipHorizontal;
		public bool flipVertical;
		private SpriteData _data;

		public SpriteFrame(SpriteTile owner, int ID)
		{
			_tile = owner;
			this.ID = ID;
		}

		public SpriteTile Tile
		{
			get { return _tile; }
		}

		public SpriteLayer Layer
		{
			get { return Tile.Layer; }
		}

		public SpriteObject Object
		{
			get { return Layer.Object; }
		}

		public SpriteNode Node
		{
			get { return Object.Node; }
		}

		public SpriteBank Bank
		{
			get { return Node.Bank; }
		}

		public int xofs { get { return _x; } }
		public int yofs { get { return _y; } }
		public SpriteData Data { get { return _data; } }
		public int Width { get { return _data.Width; } }
		public int Height { get { return _data.Height; } }
		
		public override string ToString()
		{
			return Layer.ToString() + ".Frame[" + ID + "]";
		}

        public void Cache()
        {
            // Goes through SpriteBank.Instance rather than the frame's own Bank, and the returned
            // area is not kept here.
            SpriteBank.Instance.GetAreaForFrame(this);
        }

        public void Uncache()
        {
            if (Data == null) return;
            if (Data.area == null) return;
            // The area stays in the bank until the next rebuild removes it; a Cache before then
            // gets a brand-new area instead of reusing this one.
            Data.area.mode = SpriteAreaMode.Discard;
        }
		
		public void Load(XML.XMLNode root)
		{
			_x = root.ReadInt("ofsX",0,false);
			_y = root.ReadInt("ofsY",0,false);
			// A saved bank's frame names its data by id; an atlas frame holds its own pixels.
			_data = Bank.FindSpriteData((uint)root.ReadInt("id", 0, false));
			if (_data != null) return;
			_data = Bank.CreateSpriteData();
			_data.Load(root);
		}

		public XML.XMLNode ToXML()
		{
			var result = new XML.XMLNode("frame", string.Empty);
			result.AddValue("ofsX", _x.ToString());
			result.AddValue("ofsY", _y.ToString());
			result.AddValue("id", _data.ID.ToString());
			return result;
		}


		public void InitAsRenderTarget(int width, int height, SpriteData data)
		{

            _x = 0;
            _y = 0;
            _data = data;
		}

		public SpritePixel GetPixelAt(int x, int y)
		{
			// Coordinates are tile-relative and shifted by the frame offset: with offset (2,3),
			// point (4,5) reads data pixel (2,2), and point (1,5) is outside.
			x -= _x;
			y -= _y;
			if (x < 0 || y < 0 || x >= Data.Width || y >= Data.Height)
			{
				// Outside the data the default pixel is returned, which is not opaque and has
				// shade 0.
				return default(SpritePixel);
			}
			return Data.GetPixelAt(x, y);
		}

		public Color32 GetPixel32At(int x, int y, Palette palette)
		{
			var p = GetPixelAt(x, y);
			// The colour comes from hue and shade only, looked up through the palette.
			return palette.GetShade(p.hue, p.shade);

		}

	}

	public class SpriteFrameReference
	{
		private SpriteAnimation _animation;
		private int _number;
		private float _startTime;
		private float _endTime;
		private float _duration;

		public SpriteFrameReference(SpriteAnimation owner)
		{
			_animation = owner;
		}

		public SpriteAnimation Animation
		{
			get { return _animation; }
		}

		public int Number { get { return _number; } }
		public float StartTime { get { return _startTime; } }
		public float EndTime { get { return _endTime; } }
		public float Duration { get { return _duration; } }

		public XML.XMLNode ToXML()
		{
			var result = new XML.XMLNode("frame", string.Empty);
			result.AddValue("number", _number);
			// Durations are held in seconds and written back as whole milliseconds, truncated by
			// the int cast.
			result.AddValue("duration", (int)(_duration * 1000));
			return result;
		}

		public void Load(XML.XMLNode node, ref float currentTime)
		{
			_number = node.ReadInt("number", 0, false);
			_startTime = currentTime;
            _duration = node.ReadInt("duration", 0, false)/1000f;
            // Advancing the caller's running time chains the references end to start, so each
            // start equals the previous end.
            currentTime += Duration;
			_endTime = currentTime;
		}
	}

	public class SpriteAnimation
	{
		private SpriteTile _tile;
		private string _name;
		private float _duration;

		private List<SpriteFrameReference> _frames = new List<SpriteFrameReference>();

		public SpriteAnimation(SpriteTile owner)
		{
			_tile = owner;
		}

		public SpriteTile Tile
		{
			get { return _tile; }
		}

		public SpriteLayer Layer
		{
			get { return Tile.Layer; }
		}

		public SpriteObject Object
		{
			get { return Layer.Object; }
		}

		public SpriteNode Node
		{
			get { return Object.Node; }
		}

		public SpriteBank Bank
		{
			get { return Node.Bank; }
		}

		public string Name { get { return _name; } }
		public IEnumerable<SpriteFrameReference> Frames { get { return _frames; } }
		public int FrameCount { get { return _frames.Count; } }
		public float Duration { get { return _duration; } }

		public override string ToString()
		{
			return Tile.ToString() + "." + Name;
		}
			
		public void Load(XML.XMLNode root)
		{
			// Animation names keep their case, unlike node, object and layer names.
			_name = root.ReadString("name", string.Empty, false);

			// The running time starts at zero and ends as the animation's total Duration; ToXML
			// never writes that total because Load recomputes it.
			var currentTime = 0f;

			foreach (var node in root.Children)
			{
				if (node.Name.Equals("frame"))
				{
					var newFrame = new SpriteFrameReference(this);
					newFrame.Load(node, ref currentTime);
					_frames.Add(newFrame);
					continue;
				}
			}

			_duration = currentTime;
		}

		public XML.XMLNode ToXML()
		{
			var result = new XML.XMLNode("animation", string.Empty);
			result.AddValue("name", _name);
			foreach (var frame in _frames) result.AddNode(frame.ToXML());
			return result;
		}


        
	}
}
