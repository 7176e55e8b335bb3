/*
 * Models one drawable tile layer and a rectangular grid of tile cells. TilePiece holds a tile ID,
 * sprite layers and frames, four corner heights, offsets, a palette, a byte alpha, five boolean
 * bits packed into one flags byte, and an animation length stored as a byte. TileRect stores width
 * times height TileGroup cells in one row-major array. Its lookup returns null outside the grid,
 * and its weight query turns each cell into -1 or 1.
 */
using Lunar.Geometry;
using Lunar.Sprites;
using Lunar.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Tilemap
{
	public class TilePiece
	{
		//
		//Used for layers
		//
		public SpriteLayer layer;
		public SpriteLayer layer2;
		public float outlineID;
		public int frameID;
		public int frameID2;

		public byte tileID;
		public byte heightA;
		public byte heightB;
		public byte heightC;
		public byte heightD;
		/// <summary>
		/// Each piece owns its own scheme; the constructor sets the second, third and fourth
		/// channels to brown, green and gray at shade 0.
		/// </summary>
		public SpriteColorScheme palette = new SpriteColorScheme();

		/// <summary>
		/// The byte animationDuration is scaled over 0 to this value, so AnimationDuration can only
		/// read back values in that range.
		/// </summary>
		protected float animationMaxLength = 2.0f;

		private byte alpha;
		/// <summary>
		/// Bits 2 to 6 hold FlipHorizontal, FlipVertical, EdgeFlip, Vertical and HasShadow, each
		/// read and written through BitUtils.
		/// </summary>
		protected byte flags;

		protected float ofsX;
		protected float ofsY;
		protected float ofsZ;
		protected byte animationDuration;
		public ulong scriptID;

		public TilePiece(SpriteLayer layer)
		{
			alpha = 47;
			tileID = 0;
			this.layer = layer;
			this.palette.secondChannel.hue = Hue.Brown;
			this.palette.secondChannel.shade = 0;

			this.palette.thirdChannel.hue = Hue.Green;
			this.palette.thirdChannel.shade = 0;

			this.palette.fourthChannel.hue = Hue.Gray;
			this.palette.fourthChannel.shade = 0;

			flags = 0;
			tileID = 0;
			heightA = 0;
			heightB = 0;
			heightC = 0;
			heightD = 0;
			ofsX = 0;
			ofsY = 0;
			ofsZ = 0;
		}



		/// <summary>
		/// Indexes 0, 1 and 2 select corners A, B and C. Every other index, including negative
		/// ones, falls through to heightD.
		/// </summary>
		public byte GetHeight( int index)
		{
			switch (index)
			{
				case 0:
					return heightA;
				case 1:
					return heightB;
				case 2:
					return heightC;
				case 3:
				default:
					return heightD;
			}
		}
		public void SetHeight( byte height )
		{
			heightA = height;
			heightB = height;
			heightC = height;
			heightD = height;
		}
		/// <summary>
		/// Sets only corners A and B. SetBottomHeight sets C and D, and SetHeight sets all four.
		/// </summary>
		public void SetTopHeight(byte height)
		{ 
			heightA = height;
			heightB = height;
		}
		public void SetBottomHeight(byte height)
		{
			heightC = height;
			heightD = height;
		}

		public float OfsX
		{
			set { ofsX = value; }
			get { return ofsX; }
		}
		public float OfsY
		{
			set { ofsY = value; }
			get { return ofsY; }
		}

		public float OfsZ
		{
			set { ofsZ = value; }
			get { return ofsZ; }
		}

		public byte AlphaMask
		{
			set { alpha = value; }
			get { return alpha; }
		}

		public bool FlipHorizontal
		{
			set { BitUtils.SetBit(ref flags, 2, value); }
			get { return BitUtils.GetBit(flags, 2); }
		}

		public bool FlipVertical
		{
			set { BitUtils.SetBit(ref flags, 3, value); }
			get { return BitUtils.GetBit(flags, 3); }
		}

		public bool EdgeFlip
		{
			set { BitUtils.SetBit(ref flags, 4, value); }
			get { return BitUtils.GetBit(flags, 4); }
		}
		public bool Vertical
		{
			set { BitUtils.SetBit(ref flags, 5, value); }
			get { return BitUtils.GetBit(flags, 5); }
		}
		public bool HasShadow
		{
			set { BitUtils.SetBit(ref flags, 6, value); }
			get { return BitUtils.GetBit(flags, 6); }
		}
		/// <summary>
		/// True when the stored byte is above zero, so any positive duration below about 1/255 of
		/// animationMaxLength still counts as not animated.
		/// </summary>
		public bool Animated
		{
			get { return animationDuration > 0; }
		}

		public float AnimationDuration
		{
			get { return ((float)animationDuration) / (255.0f) * animationMaxLength; }
			set
			{
				// Values at or below zero store 0, and values above animationMaxLength store 255.
				// Otherwise the value is scaled and truncated: with the default max of 2, setting
				// 1.0 stores (1/2)*255 = 127.5 -> 127, which reads back as 127/255*2 ≈ 0.996.
				if (value <= 0)
				{
					animationDuration = 0;
				}
				else if (value > animationMaxLength)
				{
					animationDuration = 0xFF;
				}
				else
				{
					animationDuration = (byte)((value / animationMaxLength) * 255);
				}
			}
		}

		/// <summary>
		/// Marks the piece as vertical and raises it by 16 units per index on both Z and Y, with
		/// the product passed through sbyte. All four corner heights become the index itself. For
		/// example, index 2 gives OfsZ = OfsY = 32 and heights of 2.
		/// </summary>
		public void Stack(int index)
		{

			this.Vertical = true;
			this.OfsZ = (sbyte)(index * 16);
			this.OfsY = ((sbyte)(index * 16));
			this.SetHeight( (byte) index );
		}
	}

	public class TileRect
	{
		private ushort _width;
		private ushort _height;
		private TileGroup[] data;

		public TileRect( ushort width, ushort height)
		{
			Resize(width, height);
		}

		public int GetWidth()
		{
			return _width;
		}

		public int GetHeight()
		{
			return _height;
		}

		/// <summary>
		/// Any previous cells are discarded. The array is rebuilt at width*height and every slot
		/// gets a fresh TileGroup, so a 0-by-0 rect has no cells.
		/// </summary>
		public void Resize(ushort width, ushort height)
		{
			_width = width;
			_height = height;
		 data = new TileGroup[_width * _height];
			int tileCount = _width * _height;
			for(int i=0; i<tileCount; i++)
			{
				data[i] = new TileGroup();
			}
		}

		/// <summary>
		/// Returns true when no cell has any layer, which includes a rect with no cells at all.
		/// </summary>
		public bool isEmpty()
		{
			foreach (TileGroup group in data)
			{
				if (group.Layers.Count > 0)
				{
					return false;
				}
			}
			return true;
		}
		public int GetTileIndex(int x, int y)
		{
			// Row-major offset with no bounds check; for a width of 10, (3, 2) gives 3 + 2*10 =
			// 23.
			return x + y * (_width);
		}

		/// <summary>
		/// Coordinates outside 0..width-1 or 0..height-1 return null rather than indexing the
		/// array. A null slot inside the grid is filled with a new TileGroup before it is returned.
		/// </summary>
		public TileGroup GetTileAt(int x, int y)
		{
			if (x < 0 || y < 0 || x >= GetWidth() || y >= GetHeight())
			{
				return null;
			}
			int ofs = GetTileIndex(x, y);
			if (data[ofs] == null)
			{
				data[ofs] = new TileGroup();
			}
			return data[ofs];
		}

		public float GetTileWeight(int tx, int ty)
		{
			TileGroup group = GetTileAt(tx, ty);
			if (group == null)
			{
				return -1.0f;
			}
			// Both a cell outside the grid and a solid cell give -1. Any other cell gives 1.
			return group.IsSolid() ? -1 : 1f;
		}
	}
}
