/*
 * Tests for the sprite and colour pipeline. Sprite banks load atlases from XML, and cached frames
 * are packed into one texture whose texels encode hue, shade, mask and opacity (Encode mirrors
 * that layout). Palettes of 8 shades per hue are checked under each effect, then as rows of the
 * light manager's texture, and then blended between day parts from LUT images written to a
 * temporary resources folder. The remaining tests turn pieces, lines and circles into mesh
 * vertices, draw weather and a tunnel on a player's canvas, and save and reload a bank. Several
 * tests share SpriteBank.Instance, while others build their own bank.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.Utils;
using Lunar.XML;
using UnityEngine;
using Xunit;

namespace Lunar.Tests
{
	public class SpritesTests
	{
		// Hue digits are Hue - 1 (0 = Gray); rows top-down.
		const string Atlas =
			"<node name=\"UI\"><node name=\"icons\"><sprite name=\"Star\"><layer name=\"base\">" +
			"<tile id=\"0\" width=\"2\" height=\"2\" xadvance=\"3\"><frame default=\"true\" width=\"2\" height=\"2\">" +
			"<hue>\n 1204\n </hue><shade>7036</shade><mask>0120</mask><alpha>1011</alpha></frame></tile></layer></sprite></node>" +
			"<sprite name=\"Cursor\"><layer name=\"Base\"><tile id=\"0\" width=\"16\" height=\"16\">" +
			"<frame width=\"16\" height=\"16\"/><frame default=\"true\" ofsX=\"1\" ofsY=\"2\" width=\"4\" height=\"4\"/>" +
			"<animation name=\"blink\"><frame number=\"0\" duration=\"100\"/><frame number=\"1\" duration=\"150\"/></animation>" +
			"</tile></layer></sprite></node>";

		static SpriteBank LoadBank(string xml = Atlas)
		{
			var bank = new SpriteBank();
			bank.LoadAtlas("ui", xml);
			return bank;
		}

		static Color32 Encode(Hue hue, int shade, int mask, bool opaque)
		{
			// The expected texel has shade / 7 in red, (hue + 0.25) / 16 in green, mask / 3 in
			// blue, and opacity in alpha; the implicit Color to Color32 conversion rounds these to
			// bytes.
			return new Color(shade / 7f, ((int)hue + 0.25f) / 16f, mask / 3f, opaque ? 1 : 0);
		}

		static Color32 Texel(Texture2D tex, int x, int y)
		{
			return tex.GetPixel(x, y);
		}

		[Fact]
		public void PaletteRampsAndEffectsChangeColors()
		{
			var palette = new Palette(new Clock());
			var bright = new Color32(254, 247, 216, 255);
			for (var hue = Hue.Gray; hue <= Hue.Beige; hue++)
			{
				// Each hue has 8 entries at hue * 8 + shade; the hues run from Gray (1) to Beige,
				// so they fill entries 8 to 87. Shade 7 is the same bright colour for every hue.
				Assert.Equal(bright, palette.Colors[(int)hue * 8 + 7]);
				// Shades 0..3 are even steps from the darkest colour to the mid colour.
				Color32 dark = palette.Colors[(int)hue * 8], mid = palette.Colors[(int)hue * 8 + 3], one = palette.Colors[(int)hue * 8 + 1];
				Assert.InRange((float)one.r, dark.r + (mid.r - dark.r) / 3f - 1, dark.r + (mid.r - dark.r) / 3f + 1);
			}
			var before = (Color32[])palette.Colors.Clone();
			int hash = palette.Hash;

			palette.Brightness.SetValue(0.5f);
			Assert.NotEqual(hash, palette.Hash);
			// Half brightness halves every hue entry's green, within 1 for rounding.
			for (int n = 8; n < 88; n++)
				Assert.InRange((float)palette.Colors[n].g, before[n].g / 2f - 1, before[n].g / 2f + 1);
			// Half-way through a one-second ease back to 1: three quarters.
			palette.Brightness.Transition(1f, 1f);
			HostLoop.Frame(0.5f);
			int light = (int)Hue.Red * 8 + 6;
			// The ease runs from 0.5 to 1 over a second, so at 0.5 s the factor is 0.5 + 0.25 =
			// 0.75.
			Assert.InRange((float)palette.Colors[light].g, before[light].g * 0.75f - 1, before[light].g * 0.75f + 1);
			palette.Reset();

			palette.Saturation.SetValue(0f);
			Assert.All(palette.Colors.Skip(8).Take(80), c => Assert.True(c.r == c.g && c.g == c.b));
			palette.Reset();

			palette.Contrast.SetValue(0f);
			// With contrast 0, every hue entry collapses to the middle of the byte range.
			Assert.All(palette.Colors.Skip(8).Take(80), c => Assert.InRange((int)c.r, 127, 128));
			palette.Reset();

			// A half turn of hue makes red (Red, shade 3) cyan-like.
			palette.HueShift.SetValue(0.5f);
			var red = palette.Colors[(int)Hue.Red * 8 + 3];
			Assert.True(red.r < red.g && red.r < red.b);
			palette.Reset();

			palette.OverlayColor = new Color32(10, 200, 30, 255);
			palette.OverlayStrength.SetValue(1f);
			// At full overlay strength, every entry is the overlay colour, including those outside
			// the hue range.
			Assert.All(palette.Colors, c => Assert.Equal(new Color32(10, 200, 30, 255), c));
			palette.Reset();

			var lut = new Texture2D(4, 2, TextureFormat.ARGB32, false);
			lut.SetPixels32(Enumerable.Repeat(new Color32(9, 8, 7, 255), 8).ToArray());
			// A LUT whose 8 texels are all one colour maps every hue entry to that colour; loading
			// null removes the LUT and brings back the exact colours from before.
			palette.LoadLUT(lut);
			Assert.All(palette.Colors.Skip(8).Take(80), c => Assert.Equal(new Color32(9, 8, 7, 255), c));
			palette.LoadLUT((Texture2D)null);
			Assert.Equal(before, palette.Colors);
		}

		/// <summary>
		/// Writes an RGBA PNG whose pixel (x, y), y from the top, is colour(x, y).
		/// </summary>
		static void WritePng(string path, int w, int h, Func<int, int, Color32> colour)
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = 0; y < h; y++)
				{
					// Each PNG scanline starts with a filter-type byte; 0 stores the row
					// unfiltered.
					z.WriteByte(0);
					for (int x = 0; x < w; x++)
					{
						var c = colour(x, y);
						z.Write(new[] { c.r, c.g, c.b, c.a });
					}
				}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using var file = File.Create(path);
			file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			// Every PNG chunk is its data length, its type, its data and a CRC-32 over the type
			// and data, all big-endian. The CRC is computed here bit by bit.
			void Chunk(string type, byte[] data)
			{
				var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
				uint crc = 0xFFFFFFFF;
				foreach (var b in body)
				{
					crc ^= b;
					for (int k = 0; k < 8; k++)
						crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
				}
				file.Write(BigEndian((uint)data.Length).Concat(body).Concat(BigEndian(~crc)).ToArray());
			}
			Chunk("IHDR", BigEndian((uint)w).Concat(BigEndian((uint)h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk("IDAT", raw.ToArray());
			Chunk("IEND", new byte[0]);
		}

		static byte[] BigEndian(uint v)
		{
			return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
		}

		[Fact]
		public void LightManagerTextureHoldsEachLayersPalette()
		{
			// The shipped palette image: hue h, shade s is the pixel at column s, row h from the top.
			var image = Resources.Load<Texture2D>("Textures/game_palette");
			// GetPixel counts rows from the bottom, so row 15 - 3 is row 3 from the top of the
			// 16-row image: hue 3, shade 5.
			Color32 entry = image.GetPixel(5, 15 - 3);
			var lights = new LightManager(new Clock());
			var tex = lights.PaletteTexture;
			// The texture holds 4 layers of 128 entries, each layer as 16 rows of 8, so entry n of
			// layer L is at (n % 8, 16 * L + n / 8).
			Assert.Equal((8, 64), (tex.width, tex.height));
			Assert.Equal(entry, lights.GetPalette(Palette.Layer.A).Colors[3 * 8 + 5]);
			Assert.Equal(lights.GetPalette(Palette.Layer.A).Colors[0], lights.BackgroundColor);
			for (int layer = 0; layer < 4; layer++)
				for (int n = 0; n < 128; n++)
					Assert.Equal(lights.GetPalette((Palette.Layer)layer).Colors[n], (Color32)tex.GetPixel(n % 8, 16 * layer + n / 8));

			lights.GetPalette(Palette.Layer.B).Brightness.SetValue(0.5f);
			tex = lights.PaletteTexture;
			// Dimming layer B changes only its own rows, starting at 16; row 3 of layer A keeps
			// the shipped colour.
			var after = (Color32)tex.GetPixel(5, 16 + 3);
			Assert.InRange((float)after.r, entry.r / 2f - 1, entry.r / 2f + 1);
			Assert.InRange((float)after.g, entry.g / 2f - 1, entry.g / 2f + 1);
			Assert.InRange((float)after.b, entry.b / 2f - 1, entry.b / 2f + 1);
			Assert.Equal(entry, (Color32)tex.GetPixel(5, 3));
		}

		[Fact]
		public void DayNightCycleBlendsThePalettesOfTwoPartsOfDay()
		{
			// A resources folder of the test's own: the shipped palette image and a LUT per part.
			var dir = Path.Combine(Path.GetTempPath(), "lunar-sprites-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "Textures"));
			File.Copy(Path.Combine(Resources.Folder, "Textures", "game_palette.png"), Path.Combine(dir, "Textures", "game_palette.png"));
			// Resources.Folder is reset to null and the temporary folder deleted in finally, so
			// later tests load from the shipped folder again.
			Resources.Folder = dir;
			try
			{
				// Each part's LUT maps every colour to one grey: 40 * (part + 1).
				foreach (PartOfDay part in Enum.GetValues(typeof(PartOfDay)))
				{
					// LUT files are named after the lowercased day part and live under "LUT", the
					// folder passed to DayNightCycle.
					var grey = (byte)(40 * ((int)part + 1));
					WritePng(Path.Combine(dir, "LUT", part.ToString().ToLower() + ".png"), 4, 2, (x, y) => new Color32(grey, grey, grey, 255));
				}
				var lights = new LightManager(new Clock());
				var cycle = new DayNightCycle(lights, "LUT");

				// 6.25 h is a quarter of the way from Night (240) to Sunrise (40).
				cycle.TimeOfDay = 6.25f;
				var tex = lights.PaletteTexture;
				foreach (var c in lights.GetPalette(Palette.Layer.C).Colors)
					Assert.InRange((int)c.g, 189, 191);
				Assert.InRange((int)((Color32)tex.GetPixel(2, 7)).r, 189, 191);

				// 12 h lies in Default all along.
				cycle.TimeOfDay = 12f;
				// Default's LUT grey is 40 * 2 = 80.
				Assert.InRange((int)lights.GetPalette(Palette.Layer.A).Colors[40].b, 79, 81);
				Assert.InRange((int)((Color32)lights.PaletteTexture.GetPixel(2, 7)).r, 79, 81);
			}
			finally
			{
				Resources.Folder = null;
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void PiecesLinesAndCirclesBecomeVertices()
		{
			var canvas = StartTests.StartScene(1).FindPlayer(0).Canvas;
			// The camera sits at world (10, 5); world pieces are drawn relative to it at 16 pixels
			// per unit.
			canvas.Camera.X = 10;
			canvas.Camera.Y = 5;
			var bank = SpriteBank.Instance;
			var frame = bank.FindSprite("cursor").FindFrame("base", 0, 0);
			int w = frame.Width, h = frame.Height;

			var screen = SpritePiece.Allocate();
			screen.SetFrame(frame);
			screen.offsetX = 100;
			screen.offsetY = 50;
			var world = SpritePiece.Allocate();
			world.SetFrame(frame);
			world.coordMode = CoordKind.World;
			world.offsetX = 12;
			world.offsetY = 6;
			world.offsetZ = 0.5f;
			world.alphaMask = 3;
			var shadow = SpriteUtils.BuildShadow(world, 2f);
			Assert.Equal(CanvasRenderLayerKind.Shadow, shadow.outputLayer);
			var clipped = SpritePiece.Allocate();
			clipped.SetFrame(frame);
			clipped.coordMode = CoordKind.World;
			clipped.offsetX = 12;
			clipped.clip = true;
			clipped.clip_x2 = -1;
			// The frame needs its atlas area before the buffer reads UVs from it, so the atlas is
			// rebuilt first.
			bank.TryRebuildAtlas();

			var buffer = new SpriteBuffer(canvas);
			buffer.Merge(screen);
			buffer.Merge(world);
			buffer.Merge(clipped);
			buffer.Merge(shadow);
			buffer.Merge(new SpriteLine(0, 0, 10, 0, Hue.Red, 0, CoordKind.Screen));
			buffer.Merge(new SpriteCircle(20, 10, 10, Hue.Blue, 0, CoordKind.Screen));
			buffer.Flush();
			var mesh = new Mesh();
			buffer.Update(mesh);
			var v = mesh.vertices;
			// Three quads come from the screen, world and shadow pieces, one from the line, and 32
			// from the circle's segments; the piece clipped out whole adds none.
			Assert.Equal(3 * 4 + 4 + 32 * 4, v.Length);

			// Screen piece: left/bottom aligned at its offset, z 0, atlas UVs, mask 47 of 64.
			var area = frame.Data.area;
			Assert.Equal(new[] { new Vector3(100, 50 + h, 0), new Vector3(100 + w, 50 + h, 0), new Vector3(100 + w, 50, 0), new Vector3(100, 50, 0) }, v.Take(4));
			Assert.Equal(new[] { new Vector2(area.U1, area.V1), new Vector2(area.U2, area.V1), new Vector2(area.U2, area.V2), new Vector2(area.U1, area.V2) }, mesh.uv.Take(4));
			Assert.Equal(new[] { 47 / 64f, 48 / 64f, 48 / 64f, 47 / 64f }, mesh.uv2.Take(4).Select(u => u.x));
			// Vertices go top-left, top-right, bottom-right, bottom-left, and the two triangles
			// share the 0 to 2 diagonal.
			Assert.Equal(new[] { 2, 1, 0, 0, 3, 2 }, mesh.triangles.Take(6));

			// World piece: 16 pixels per unit from the camera; a ground piece's depth runs from its
			// top to its bottom edge; offsetZ lifts it on screen only, and stays as it was.
			float x = (12 - 10) * 16, y = (6 - 5) * 16, lift = 0.5f * 16;
			// Here x = 32, y = 16 and lift = 8: the lift moves the quad up on screen, while z
			// keeps the unlifted y of each edge.
			Assert.Equal(new[] { new Vector3(x, y + h + lift, y + h), new Vector3(x + w, y + h + lift, y + h), new Vector3(x + w, y + lift, y), new Vector3(x, y + lift, y) }, v.Skip(4).Take(4));
			Assert.Equal((12f, 6f, 0.5f), (world.offsetX, world.offsetY, world.offsetZ));
			// A world piece clipped out whole adds no vertices (counted above) and keeps its offset too.
			Assert.Equal(12f, clipped.offsetX);

			// Its shadow lies flat 2 units lower, flipped upside down.
			float sy = (6 - 2 - 5) * 16;
			// With the shadow 2 units lower, sy = (6 - 2 - 5) * 16 = -16; its first two vertices
			// lie at the bottom edge, flipping it vertically.
			Assert.Equal(new[] { new Vector2(x, sy), new Vector2(x + w, sy), new Vector2(x + w, sy + h), new Vector2(x, sy + h) }, v.Skip(8).Take(4).Select(p => new Vector2(p.x, p.y)));

			// The line is a quad of its thickness around the segment, in the line's hue.
			Assert.Equal(new[] { new Vector3(0, 1, 0), new Vector3(10, 1, 0), new Vector3(10, -1, 0), new Vector3(0, -1, 0) }, v.Skip(12).Take(4));
			// The line's hue is stored in the high four bits of its vertex colour's red.
			Assert.Equal((int)Hue.Red, mesh.colors32[12].r >> 4);

			// The circle's segments lie on its radius.
			for (int s = 16; s < v.Length; s += 4)
			{
				// The centre of each segment's quad must lie within 0.1 of the radius of 10 around
				// (20, 10).
				var c = (v[s] + v[s + 1] + v[s + 2] + v[s + 3]) * 0.25f;
				Assert.InRange(Mathf.Sqrt((c.x - 20) * (c.x - 20) + (c.y - 10) * (c.y - 10)), 9.9f, 10f);
			}

			buffer.Clear();
			buffer.Update(mesh);
			Assert.Empty(mesh.vertices);
		}

		/// <summary>
		/// A view that each frame renders whichever of the two effects is set, so the test can
		/// switch between them.
		/// </summary>
		class EffectsView : GameView
		{
			public SpriteWeather weather;
			public TunnelRenderer tunnel;

			public override void Render(ref RenderAttributes attr)
			{
				if (weather != null)
					weather.Render(ref attr);
				if (tunnel != null)
					tunnel.Render(canvas);
			}
		}

		[Fact]
		public void WeatherAndTunnelDrawOnTheCanvas()
		{
			var player = StartTests.StartScene(1).FindPlayer(0);
			var bank = SpriteBank.Instance;
			bank.LoadAtlas("effects", "<node name=\"effects\"><sprite name=\"flake\"><layer name=\"base\">" +
				string.Concat(Enumerable.Range(0, 5).Select(i => "<tile id=\"" + i + "\" width=\"4\" height=\"4\"><frame width=\"4\" height=\"4\"/></tile>")) +
				"</layer></sprite><sprite name=\"tunnel\"><layer name=\"base\"><tile id=\"0\" width=\"4\" height=\"4\"><frame width=\"4\" height=\"4\">" +
				"<shade>0123456701234567</shade><hue>0123456789012345</hue></frame></tile></layer></sprite></node>");
			var obj = new GameObject("effects");
			// Parented under the player so that the player's canvas draws it; the test then reads
			// that canvas after each frame.
			obj.transform.SetParent(player.transform);
			var view = obj.AddComponent<EffectsView>();
			StartTests.Frames(1);

			// Each of 4 flakes shows while the intensity reaches its share: half shows 2 of them.
			view.weather = new SpriteWeather(player.Canvas, bank.FindSprite("flake").FindLayer("base"), 4);
			view.weather.Intensity.SetValue(0.5f);
			StartTests.Frames(1);
			// Each flake is one 4-vertex quad; intensity 0.5 shows 2 of the 4 flakes.
			Assert.Equal(2 * 4, StartTests.Drawn(player.Canvas).vertices.Length);
			view.weather.Intensity.SetValue(1f);
			StartTests.Frames(1);
			Assert.Equal(4 * 4, StartTests.Drawn(player.Canvas).vertices.Length);

			// The tunnel draws its source texels into its render target, shown as one piece.
			view.weather = null;
			// The tunnel frame's pixels as green, blue and alpha, which are the channels that hold
			// hue, mask and opacity.
			var source = bank.FindSprite("tunnel").FindFrame("base", 0, 0).Data.pixels.Select(c => (c.g, c.b, c.a)).ToList();
			view.tunnel = new TunnelRenderer(64, 176, bank.FindSprite("tunnel"));
			StartTests.Frames(1);
			view.tunnel.currentDepth = 1;
			StartTests.Frames(1);
			// Only one piece, the render target, is drawn.
			Assert.Equal(4, StartTests.Drawn(player.Canvas).vertices.Length);
			var area = bank.objects["target"].FindFrame("target", 0, 0).Data.area;
			// Reads the 64 × 176 texels of the render target's atlas region, row by row.
			Func<System.Collections.Generic.List<Color32>> drawn = () => Enumerable.Range(0, 64 * 176).Select(i => (Color32)bank.Texture.GetPixel(area.x + i % 64, area.y + i / 64)).ToList();
			var texels = drawn();
			Assert.All(texels, c => Assert.Contains((c.g, c.b, c.a), source));
			// More than one green value means more than one source hue reached the target, rather
			// than a single texel spread over it.
			Assert.True(texels.Select(c => c.g).Distinct().Count() > 1);

			// Depth wraps every texture height (4) and roll every two widths (8): one period back
			// of depth 1 and roll 1 draws the same.
			view.tunnel.currentDepth = 1 - 4;
			view.tunnel.currentRoll = 1 - 8;
			StartTests.Frames(1);
			texels = drawn();
			view.tunnel.currentDepth = 1;
			view.tunnel.currentRoll = 1;
			StartTests.Frames(1);
			Assert.Equal(texels, drawn());
		}

		[Fact]
		public void BankFindsSpritesFramesAndAnimations()
		{
			var bank = LoadBank();
			var cursor = bank.FindSprite("cursor");
			Assert.NotNull(cursor);
			// A sprite is also found by the atlas name plus its own name. "star" is found
			// directly, even though it sits under a nested "icons" node.
			Assert.Same(cursor, bank.FindSprite("ui.cursor"));
			// Lookups match lowercase names only: the XML's "Cursor" is found as "cursor" but not
			// as written. FindTile, by contrast, accepts "BASE" for the layer "Base".
			Assert.Null(bank.FindSprite("Cursor"));
			Assert.NotNull(bank.FindSprite("star"));

			var tile = cursor.FindTile("BASE", 0);
			// This tile has no xadvance, and its advance equals its width of 16.
			Assert.Equal(16, tile.AdvanceX);
			Assert.Equal(1, tile.FindFrame(1).xofs);
			// Index 7 is past the tile's two frames and resolves to frame 1.
			Assert.Same(tile.FindFrame(1), tile.FindFrame(7));
			Assert.Same(tile.FindFrame(0), cursor.FindFrame("base", 0, 0));

			var blink = tile.FindAnimation("blink");
			// Blink shows frame 0 for 0.1 s and frame 1 for 0.15 s: 0.05 s gives 0, 0.12 s gives
			// 1, and 0.3 s loops to 0.05 s, giving 0.
			Assert.Equal(0, tile.CalculateFrameNumber(0.05f, blink, true));
			Assert.Equal(1, tile.CalculateFrameNumber(0.12f, blink, true));
			Assert.Equal(0, tile.CalculateFrameNumber(0.3f, blink, true));
			Assert.Equal(1, tile.CalculateFrameNumber(1.5f, 1f, true));

			var star = bank.FindSprite("star").FindFrame("base", 0, 0).Data;
			// The hue digits "1204" are read with the XML's whitespace skipped: pixel (0, 0) has
			// digit 1 (Brown) and shade 7, and pixel (0, 1) has digit 0 (Gray). Pixel (1, 0) has
			// mask 1 and alpha 0.
			Assert.Equal(Hue.Brown, star.GetPixelAt(0, 0).hue);
			Assert.Equal(7, star.GetPixelAt(0, 0).shade);
			Assert.Equal(Hue.Gray, star.GetPixelAt(0, 1).hue);
			Assert.Equal(1, star.GetPixelAt(1, 0).mask);
			Assert.False(star.GetPixelAt(1, 0).opaque);
		}

		[Fact]
		public void AtlasPacksCachedFramesWithPaddingAndUVs()
		{
			var bank = LoadBank();
			var frames = new[] { bank.FindSprite("star").FindFrame("base"), bank.FindSprite("cursor").FindFrame("base", 0, 0), bank.FindSprite("cursor").FindFrame("base", 0, 1) };
			foreach (var f in frames)
				bank.GetAreaForFrame(f);
			uint id = bank.atlasID;
			// Asking for the areas only caches the frames; the rebuild packs them and changes
			// atlasID.
			bank.TryRebuildAtlas();
			Assert.NotEqual(id, bank.atlasID);

			var tex = bank.Texture;
			var areas = frames.Select(f => f.Data.area).ToArray();
			for (int a = 0; a < areas.Length; a++)
			{
				var d = frames[a].Data;
				var r = areas[a];
				// A region never touches the atlas edge: x is at least 1, and 1 pixel must remain
				// to its right.
				Assert.InRange(r.x, 1, bank.AtlasWidth - d.Width - 1);
				Assert.Equal(r.x / (float)bank.AtlasWidth, r.U1, 5);
				Assert.Equal((r.x + d.Width) / (float)bank.AtlasWidth, r.U2, 5);
				// V is flipped: V1 comes from the region's top edge (y + height) and V2 from its
				// bottom edge (y).
				Assert.Equal((r.y + d.Height) / (float)bank.AtlasHeight, r.V1, 5);
				Assert.Equal(r.y / (float)bank.AtlasHeight, r.V2, 5);
				for (int b = a + 1; b < areas.Length; b++)
				{
					var o = areas[b];
					var e = frames[b].Data;
					// Two regions are apart when a 1-pixel border around each still does not
					// overlap, which leaves a gap of at least 2 pixels.
					bool apart = r.x + d.Width + 1 <= o.x - 1 || o.x + e.Width + 1 <= r.x - 1 || r.y + d.Height + 1 <= o.y - 1 || o.y + e.Height + 1 <= r.y - 1;
					Assert.True(apart);
				}
				// Data row 0 is the top row of its atlas region.
				for (int j = 0; j < d.Height; j++)
					for (int i = 0; i < d.Width; i++)
					{
						var p = d.GetPixelAt(i, j);
						Assert.Equal(Encode(p.hue, p.shade, p.mask, p.opaque), Texel(tex, r.x + i, r.y + d.Height - 1 - j));
					}
			}
		}

		[Fact]
		public void AtlasGrowsWhenFullAndRepacksUncachedFrames()
		{
			// The cursor's 4 × 4 frame becomes 2000 × 10, which cannot fit the starting atlas and
			// makes it grow to 2048 × 1024.
			var bank = LoadBank(Atlas.Replace("width=\"4\" height=\"4\"", "width=\"2000\" height=\"10\""));
			var star = bank.FindSprite("star").FindFrame("base");
			var wide = bank.FindSprite("cursor").FindFrame("base", 0, 1);
			bank.GetAreaForFrame(star);
			bank.GetAreaForFrame(wide);
			bank.TryRebuildAtlas();
			Assert.Equal(2048, bank.AtlasWidth);
			Assert.Equal(1024, bank.AtlasHeight);
			Assert.Equal(2048, bank.Texture.width);

			// Uncached, the frame is dropped by the next rebuild; cached again, it is packed again.
			star.Uncache();
			bank.GetAreaForFrame(bank.FindSprite("cursor").FindFrame("base", 0, 0));
			bank.TryRebuildAtlas();
			// After Uncache, the next rebuild leaves the frame with no area.
			Assert.Null(star.Data.area);
			var area = bank.GetAreaForFrame(star);
			bank.TryRebuildAtlas();
			Assert.Same(area, star.Data.area);
			// The star is 2 rows high, so its top data row lies at texture row area.y + 1: pixel
			// (0, 0) is Brown, shade 7, mask 0, opaque.
			Assert.Equal(Encode(Hue.Brown, 7, 0, true), Texel(bank.Texture, area.x, area.y + 1));

			// Cached again before any rebuild, it keeps a place too.
			star.Uncache();
			area = bank.GetAreaForFrame(star);
			bank.TryRebuildAtlas();
			// The area handed out before the rebuild is the same one the frame holds after it.
			Assert.Same(area, star.Data.area);
		}

		[Fact]
		public void SavedBankLoadsBackTheSame()
		{
			var bank = LoadBank();
			var file = Path.GetTempFileName();
			try
			{
				bank.Save(file);
				var back = new SpriteBank();
				back.Load(XMLReader.ReadFromString(File.ReadAllText(file)));

				foreach (var name in new[] { "ui.star", "ui.cursor" })
				{
					SpriteTile a = bank.FindSprite(name).FindTile("base"), b = back.FindSprite(name).FindTile("base");
					Assert.Equal(a.ToString(), b.ToString());
					Assert.Equal(new[] { a.Width, a.Height, a.AdvanceX, a.FrameCount }, new[] { b.Width, b.Height, b.AdvanceX, b.FrameCount });
					// Frame -1 must resolve to the same frame ID in both banks.
					Assert.Equal(a.FindFrame(-1).ID, b.FindFrame(-1).ID);
					for (int f = 0; f < a.FrameCount; f++)
					{
						SpriteFrame fa = a.FindFrame(f), fb = b.FindFrame(f);
						Assert.Equal(new[] { fa.xofs, fa.yofs, fa.Width, fa.Height }, new[] { fb.xofs, fb.yofs, fb.Width, fb.Height });
						for (int j = 0; j < fa.Height; j++)
							for (int i = 0; i < fa.Width; i++)
							{
								SpritePixel pa = fa.Data.GetPixelAt(i, j), pb = fb.Data.GetPixelAt(i, j);
								Assert.Equal((pa.hue, pa.shade, pa.mask, pa.opaque), (pb.hue, pb.shade, pb.mask, pb.opaque));
							}
					}
				}
				var blink = back.FindSprite("cursor").FindTile("base").FindAnimation("blink");
				Assert.Equal(new[] { 0, 1 }, blink.Frames.Select(f => f.Number));
				// The blink durations of 100 ms and 150 ms add up to 0.25 s.
				Assert.Equal(0.25f, blink.Duration, 4);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void RenderTargetPixelsReachTheAtlas()
		{
			var bank = SpriteBank.Instance;
			var frame = bank.CreateRenderTarget(4, 2);
			// The render target is registered in the bank under "target", where the raycaster and
			// tunnel tests read it.
			Assert.Same(frame, bank.objects["target"].FindFrame("target", 0, 0));
			// Caching and rebuilding give the frame its atlas area before any pixels are pushed.
			frame.Cache();
			bank.TryRebuildAtlas();

			var data = frame.Data;
			data.SetPixel(1, 0, Hue.Red, 7, true);
			data.DrawRect(2, 0, 3, 1, Hue.Blue, 2, false);
			data.UpdatePixels(frame);

			var area = data.area;
			var tex = bank.Texture;
			Assert.Equal(Encode(Hue.Red, 7, 0, true), Texel(tex, area.x + 1, area.y + 1));
			// Pixel (0, 1), which was not drawn, is the bottom texel and is opaque Gray at shade
			// 3.
			Assert.Equal(Encode(Hue.Gray, 3, 0, true), Texel(tex, area.x, area.y));
			// The rectangle from (2, 0) to (3, 1) includes both corners, so all four texels are
			// Blue, shade 2 and not opaque.
			foreach (var (x, y) in new[] { (2, 0), (3, 0), (2, 1), (3, 1) })
				Assert.Equal(Encode(Hue.Blue, 2, 0, false), Texel(tex, area.x + x, area.y + 1 - y));
		}
	}
}
