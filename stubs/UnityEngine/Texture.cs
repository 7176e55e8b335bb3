// A stand-in for the Unity engine: textures with a real pixel store (rows bottom-up), render textures and meshes.
using System;
using StbImageSharp;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { ARGB32 = 5 }
	public enum RenderTextureFormat { ARGBHalf = 2 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	/// <summary>Pixels kept in memory, row 0 at the bottom.</summary>
	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		static Texture2D white;

		/// <summary>A small all-white texture.</summary>
		public static Texture2D whiteTexture
		{
			get
			{
				if (white == null)
				{
					white = new Texture2D(4, 4, TextureFormat.ARGB32, false);
					for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = new Color32(255, 255, 255, 255);
				}
				return white;
			}
		}

		/// <summary>Decodes a PNG; its top row becomes the last row.</summary>
		internal static Texture2D FromPng(string name, byte[] png)
		{
			var image = ImageResult.FromMemory(png, ColorComponents.RedGreenBlueAlpha);
			var tex = new Texture2D(image.Width, image.Height, TextureFormat.ARGB32, false) { name = name };
			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
				{
					int src = ((image.Height - 1 - y) * image.Width + x) * 4;
					tex.pixels[y * image.Width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
				}
			return tex;
		}

		public Color GetPixel(int x, int y)
		{
			x = Math.Clamp(x, 0, width - 1);
			y = Math.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels32 needs width * height colours.");
			Array.Copy(colors, pixels, pixels.Length);
		}

		/// <summary>Writes a block of w × h colours (rows bottom-up) with its lower-left corner at (x, y).</summary>
		public void SetPixels32(int x, int y, int w, int h, Color32[] colors)
		{
			if (x < 0 || y < 0 || x + w > width || y + h > height || colors.Length < w * h)
				throw new ArgumentException("SetPixels32 block outside the texture.");
			for (int j = 0; j < h; j++)
				Array.Copy(colors, j * w, pixels, (y + j) * width + x, w);
		}

		/// <summary>Uploads to the graphics card in the engine; nothing to do here.</summary>
		public void Apply() { }

		/// <summary>Changes the size; the contents are cleared.</summary>
		public bool Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color32[w * h];
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public void Release() { }
		public void DiscardContents() { }
	}

	/// <summary>Mesh arrays, kept as set.</summary>
	public class Mesh : Object
	{
		int[] _triangles = new int[0];

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Vector2[] uv3 { get; set; } = new Vector2[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

		public Color[] colors { get; set; } = new Color[0];
		public int[] GetIndices(int submesh) { return triangles; }
		/// <summary>Channel 0 only; uv keeps x and y.</summary>
		public void SetUVs(int channel, System.Collections.Generic.List<Vector3> uvs) { uv = uvs.ConvertAll(v => (Vector2)v).ToArray(); }
		public void MarkDynamic() { }

		/// <summary>Empties every array.</summary>
		public void Clear()
		{
			vertices = normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = uv2 = uv3 = new Vector2[0];
			colors32 = new Color32[0];
			colors = new Color[0];
			_triangles = new int[0];
		}
	}
}
