/*
 * Keeps every sprite's pixel data in one bank and packs the pieces currently in use into a single
 * shared texture atlas. The bank is the root of the sprite tree. It is created on first access to
 * Instance by loading each XML text asset under the Resources "Atlas" folder as a child node.
 * Frames ask GetAreaForFrame for an atlas area, but a new area only flags the atlas as stale; its
 * pixels are placed later, when TryRebuildAtlas runs RebuildAtlasRects. Each rebuild repacks all
 * live areas, doubles one side of the atlas at a time until they fit, redraws the whole texture
 * and bumps atlasID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Lunar.Graphics;

namespace Lunar.Sprites
{
	public class SpriteBank : SpriteNode
	{
		private static SpriteBank _instance;
		private static bool _playing;

		private Texture2D _atlasTexture;
		private int _atlasWidth;
		private int _atlasHeight;
		Dictionary<uint, SpriteData> _data = new Dictionary<uint, SpriteData>();
		/// <summary>
		/// Incremented at the end of every rebuild, so a value read earlier no longer matches once
		/// pixel positions may have moved.
		/// </summary>
		private uint _atlasID = 1;

		private Utils.RectanglePacker<SpriteData> _packer;
		private Dictionary<SpriteData, SpriteAtlasArea> _areas = new Dictionary<SpriteData, SpriteAtlasArea>();
		/// <summary>
		/// Highest ID handed out so far; CreateSpriteData pre-increments it, so the first new data
		/// gets ID 2.
		/// </summary>
		private uint _lastDataID = 1;
		/// <summary>
		/// Set when any area is created and cleared at the start of a rebuild, so many area
		/// requests in one pass cost only one repack.
		/// </summary>
		private bool _needsRebuild = false;

		public SpriteBank() : base(null,null)
		{
			_name = "sprites";
			_atlasWidth = 1024;
			_atlasHeight = 1024;
		}

		public static SpriteBank Instance
		{
			get
			{
				if (_playing != Application.isPlaying) _playing = Application.isPlaying;

				if (_instance == null)
				{
					_instance = LoadSpriteBank();
				}

				return _instance;
			}
		}

		public Texture2D Texture
		{
			get
			{
				if (_atlasTexture == null) RebuildTexture();
				return _atlasTexture;
			}
		}

		public uint atlasID { get { return _atlasID; } }

		public int AtlasWidth { get { return _atlasWidth; } }
		public int AtlasHeight { get { return _atlasHeight; } }

		/// <summary>
		/// Only forgets the area lookup; each SpriteData keeps its area object, and the next
		/// GetAreaForFrame for it creates a fresh area and flags a rebuild.
		/// </summary>
		public void Uncache()
		{
            _areas.Clear();
        }

		private static SpriteBank LoadSpriteBank()
		{
			var bank = new SpriteBank();
			var assets = Resources.LoadAll<TextAsset>("Atlas");
			foreach (var atlasAsset in assets)
			{
				Debug.Log("Found atlas: " + atlasAsset.name);
				bank.LoadAtlas(atlasAsset.name, atlasAsset.text);
			}
			return bank;
		}

		public SpriteData CreateSpriteData()
		{
			_lastDataID++;
			var newSpriteData = new SpriteData(this,_lastDataID);
			_data[newSpriteData.ID] = newSpriteData;
			return newSpriteData;
		}

		private SpriteAtlasArea CreateAreaForFrame(SpriteFrame frame)
		{
			var spriteData = frame.Data;

			if (!_needsRebuild)
			{
				_needsRebuild = true;
				Debug.LogWarning("Atlas rebuild triggered by " + frame.ToString());
			}

			spriteData.area = new SpriteAtlasArea(spriteData);

			_areas[spriteData] = spriteData.area;
			
			return spriteData.area;
		}

		public SpriteAtlasArea GetAreaForFrame(SpriteFrame frame)
		{
			if (frame == null) return null;

			var spriteData = frame.Data;

			// A discarded area is not reused: the frame gets a new one that the next rebuild packs.
			if (!_areas.ContainsKey(spriteData) || _areas[spriteData].mode == SpriteAreaMode.Discard) return CreateAreaForFrame(frame);

			var area = _areas[spriteData];
			area.lastTime = Time.time;
			return area;

		}

		public void TryRebuildAtlas()
		{
			if (_needsRebuild) RebuildAtlasRects();
		}


		private void RebuildAtlasRects()
		{
			_needsRebuild = false;

			// Each sprite's slot is one pixel larger on every side: a 16x16 sprite asks the packer
			// for 18x18 and is drawn at the slot position plus one.
			var pad = 1;
			var incW = true;
			var rebuildTex = false;
			if (_packer == null) _packer = new Utils.RectanglePacker<SpriteData>();
			while (true)
			{
				_packer.ClearRects();
				foreach (var sprite in _data.Values)
				{
					// Data without an area is not in use and takes no atlas space; discarded areas
					// are dropped here, which is where a frame's Uncache actually frees its space.
					if (sprite.area == null) continue;
					if (sprite.area.mode == SpriteAreaMode.Discard)
					{
						_areas.Remove(sprite);
						sprite.area = null;
						continue;
					}

					_packer.AddRect(sprite.Width + pad * 2, sprite.Height + pad * 2, sprite);
				}

				var packed = _packer.Pack(0, 0, _atlasWidth, _atlasHeight);
				// Pack returning zero is taken as success; any other result grows the atlas and
				// retries with the same rectangles.
				if (packed == 0) break;
				Debug.LogWarning("Packed failed for " + _atlasWidth + " x " + _atlasHeight);

				// Growth alternates width then height: if 1024x1024 fails, the next tries are
				// 2048x1024, then 2048x2048, then 4096x2048.
				if (incW) _atlasWidth *= 2;
				else _atlasHeight *= 2;

				rebuildTex = true;
				incW = !incW;
			}

			if (_atlasTexture == null || rebuildTex) RebuildTexture();

			var pixelCount = _atlasTexture.width * _atlasTexture.height;
			var pixels = new Color32[pixelCount];

			// The whole atlas is cleared to transparent first, otherwise slots left by discarded
			// or moved sprites would keep their old pixels.
			for (var i = 0; i < pixelCount; i++)
				pixels[i] = Color.clear;

			_atlasTexture.SetPixels32(pixels);

			foreach (var sprite in _data.Values)
			{
				if (sprite.area == null) continue;
				int x, y;
				_packer.GetRect(sprite, out x, out y);
				x += pad;
				y += pad;

				var pix = sprite.pixels;
				_atlasTexture.SetPixels32(x, y, sprite.Width, sprite.Height, pix);
				sprite.area.SetRegion(x, y);
			}
			_atlasTexture.Apply();
			_atlasID++;
		}

		private void RebuildTexture()
		{
			if (_atlasTexture != null)
			{
				_atlasTexture.Resize(_atlasWidth,_atlasHeight);
			}
			else
			{
				_atlasTexture = new Texture2D(_atlasWidth, _atlasHeight, TextureFormat.ARGB32, false, true);
				_atlasTexture.filterMode = FilterMode.Point;
				_atlasTexture.anisoLevel = 0;
            }
		}




		public SpriteData FindSpriteData(uint ID)
		{
			if (_data.ContainsKey(ID)) return _data[ID];
			return null;
		}

		public void Save(string fileName)
		{
			var textContent = ToXML();
			// The data nodes are appended after the node tree at the same root, where Load looks
			// for them.
			foreach (var data in _data.Values) textContent.AddNode(data.ToXML());
			var xmlContent = XML.XMLWriter.WriteToString(textContent);
			File.WriteAllText(fileName, xmlContent);
		}

		public override void Load(XML.XMLNode root)
		{
			// Data nodes are read first, so the frames loaded below find their data by id; the
			// highest loaded ID moves the counter so later CreateSpriteData calls do not reuse it.
			foreach (var node in root.Children)
			{
				if (node.Name.Equals("data"))
				{
					var newData = new SpriteData(this,0);
					newData.Load(node);
					_data[newData.ID] = newData;
					if (newData.ID > _lastDataID) _lastDataID = newData.ID;
					continue;
				}
			}
			base.Load(root);
		}

		public void LoadAtlas(string name, string content)
		{
			var textContent = XML.XMLReader.ReadFromString(content);
			var rootNode = new SpriteNode(this, this);
			rootNode.Load(textContent);
			children[rootNode.Name] = rootNode;
        }

		public SpriteFrame CreateRenderTarget(int width, int height, SpriteNode parent=null)
		{
            if (parent == null) parent = this;

            var data = CreateSpriteData();
			var content = new Color[width * height];
			for (var y=0;y<height;y++)
			{
				for (var x=0;x<width;x++)
				{
					var color = ((x % 2) == (y % 2)) ? Color.black : Color.white;
					content[x + y * width] = color;
				}
			}

			var node = new XML.XMLNode(string.Empty,string.Empty);
			node.AddValue("width", width);
			node.AddValue("height", height);
			data.Load(node);

			var obj = new SpriteObject(parent);
			var result = obj.InitAsRenderTarget(width, height,data);
			// InitAsRenderTarget names the object "target", so a second render target on the same
			// parent replaces the first in its objects map.
			parent.objects[obj.Name] = obj;

			return result;

		}

    }
}
