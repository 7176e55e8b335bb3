using System.Collections.Generic;
using UnityEngine;
using Lunar.Graphics;

namespace Lunar.Sprites
{
	/// <summary>
	/// Collects a canvas layer's fragments during the frame and turns them into mesh data on
	/// Flush, once the atlas has been rebuilt and the UVs are known.
	/// Mesh layout: uv = atlas UV; uv2 = (alpha mask, alpha channel); uv3 = (alpha, palette
	/// layer); colors32 = the four channels, one byte each as hue * 16 + shade + 8; tangents =
	/// clip rectangle (x1, y1, x2, y2).
	/// </summary>
	public class SpriteBuffer
	{
		private static readonly Vector4 NoClip = new Vector4(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);

		private GraphicCanvas _canvas;
		private List<SpriteFragment> _fragments = new List<SpriteFragment>();

		private SpriteChannelInfo[] _channels = new SpriteChannelInfo[4];
		private Palette.Layer _paletteLayer;
		private Color32 _bakedChannels;
		private Vector4 _clip = NoClip;

		private List<Vector3> _vertices = new List<Vector3>();
		private List<Vector2> _uvs = new List<Vector2>();
		private List<Vector2> _masks = new List<Vector2>();
		private List<Vector2> _layers = new List<Vector2>();
		private List<Color32> _colors = new List<Color32>();
		private List<Vector4> _clips = new List<Vector4>();
		private List<int> _triangles = new List<int>();

		public SpriteBuffer(GraphicCanvas canvas)
		{
			_canvas = canvas;
		}

		/// <summary>
		/// Queues a fragment for the next Flush; invalid ones are skipped.
		/// </summary>
		public void Merge(SpriteFragment fragment)
		{
			if (!fragment.isValid())
				return;
			_fragments.Add(fragment);
		}

		/// <summary>
		/// Writes every queued fragment into the buffer and hands it back to its pool.
		/// </summary>
		public void Flush()
		{
			var camera = _canvas.Camera;
			foreach (var fragment in _fragments)
			{
				fragment.Merge(this, camera);
				fragment.Discard();
			}
			_fragments.Clear();
		}

		public void SetPalette(Palette.Layer layer)
		{
			_paletteLayer = layer;
		}

		public void SetChannel(int index, Hue hue, int shade, float alpha)
		{
			_channels[index].hue = hue;
			_channels[index].shade = (sbyte)System.Math.Clamp(shade, -8, 7);
			_channels[index].alpha = alpha;
		}

		/// <summary>
		/// Packs the channels set so far into the colour of the vertices added after this.
		/// </summary>
		public void BakeChannels()
		{
			var c = new byte[4];
			for (int i = 0; i < 4; i++)
				c[i] = (byte)((int)_channels[i].hue * 16 + _channels[i].shade + 8);
			_bakedChannels = new Color32(c[0], c[1], c[2], c[3]);
		}

		public void SetClip(int x1, int y1, int x2, int y2)
		{
			_clip = new Vector4(x1, y1, x2, y2);
		}

		public void RemoveClip()
		{
			_clip = NoClip;
		}

		public int AddVertex(float x, float y, float z, float u, float v, float mask, float alpChan, float alpLayer)
		{
			_vertices.Add(new Vector3(x, y, z));
			_uvs.Add(new Vector2(u, v));
			_masks.Add(new Vector2(mask, alpChan));
			_layers.Add(new Vector2(alpLayer, (int)_paletteLayer));
			_colors.Add(_bakedChannels);
			_clips.Add(_clip);
			return _vertices.Count - 1;
		}

		public void AddTriangle(int a, int b, int c)
		{
			_triangles.Add(a);
			_triangles.Add(b);
			_triangles.Add(c);
		}

		public void Update(Mesh mesh)
		{
			mesh.Clear();
			mesh.vertices = _vertices.ToArray();
			mesh.uv = _uvs.ToArray();
			mesh.uv2 = _masks.ToArray();
			mesh.uv3 = _layers.ToArray();
			mesh.colors32 = _colors.ToArray();
			mesh.tangents = _clips.ToArray();
			mesh.triangles = _triangles.ToArray();
		}

		public void Clear()
		{
			_vertices.Clear();
			_uvs.Clear();
			_masks.Clear();
			_layers.Clear();
			_colors.Clear();
			_clips.Clear();
			_triangles.Clear();
		}
	}
}
