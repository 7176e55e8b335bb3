using System;
using System.IO;
using System.Linq;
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
				Assert.Equal(bright, palette.Colors[(int)hue * 8 + 7]);
				// Shades 0..3 are even steps from the darkest colour to the mid colour.
				Color32 dark = palette.Colors[(int)hue * 8], mid = palette.Colors[(int)hue * 8 + 3], one = palette.Colors[(int)hue * 8 + 1];
				Assert.InRange((float)one.r, dark.r + (mid.r - dark.r) / 3f - 1, dark.r + (mid.r - dark.r) / 3f + 1);
			}
			var before = (Color32[])palette.Colors.Clone();
			int hash = palette.Hash;

			palette.Brightness.SetValue(0.5f);
			Assert.NotEqual(hash, palette.Hash);
			for (int n = 8; n < 88; n++)
				Assert.InRange((float)palette.Colors[n].g, before[n].g / 2f - 1, before[n].g / 2f + 1);
			palette.Reset();

			palette.Saturation.SetValue(0f);
			Assert.All(palette.Colors.Skip(8).Take(80), c => Assert.True(c.r == c.g && c.g == c.b));
			palette.Reset();

			palette.Contrast.SetValue(0f);
			Assert.All(palette.Colors.Skip(8).Take(80), c => Assert.InRange((int)c.r, 127, 128));
			palette.Reset();

			// A half turn of hue makes red (Red, shade 3) cyan-like.
			palette.HueShift.SetValue(0.5f);
			var red = palette.Colors[(int)Hue.Red * 8 + 3];
			Assert.True(red.r < red.g && red.r < red.b);
			palette.Reset();

			palette.OverlayColor = new Color32(10, 200, 30, 255);
			palette.OverlayStrength.SetValue(1f);
			Assert.All(palette.Colors, c => Assert.Equal(new Color32(10, 200, 30, 255), c));
			palette.Reset();

			var lut = new Texture2D(4, 2, TextureFormat.ARGB32, false);
			lut.SetPixels32(Enumerable.Repeat(new Color32(9, 8, 7, 255), 8).ToArray());
			palette.LoadLUT(lut);
			Assert.All(palette.Colors.Skip(8).Take(80), c => Assert.Equal(new Color32(9, 8, 7, 255), c));
			palette.LoadLUT((Texture2D)null);
			Assert.Equal(before, palette.Colors);

			// A copy's base colours are the other palette's adjusted colours.
			palette.Brightness.SetValue(0.5f);
			Assert.Equal(palette.Colors, new Palette(palette).Colors);
		}

		[Fact]
		public void BankFindsSpritesFramesAndAnimations()
		{
			var bank = LoadBank();
			var cursor = bank.FindSprite("cursor");
			Assert.NotNull(cursor);
			Assert.Same(cursor, bank.FindSprite("ui.cursor"));
			Assert.Null(bank.FindSprite("Cursor"));
			Assert.NotNull(bank.FindSprite("star"));

			var tile = cursor.FindTile("BASE", 0);
			Assert.Equal(16, tile.AdvanceX);
			Assert.Equal(1, tile.FindFrame(1).xofs);
			Assert.Same(tile.FindFrame(1), tile.FindFrame(7));
			Assert.Same(tile.FindFrame(0), cursor.FindFrame("base", 0, 0));

			var blink = tile.FindAnimation("blink");
			Assert.Equal(0, tile.CalculateFrameNumber(0.05f, blink, true));
			Assert.Equal(1, tile.CalculateFrameNumber(0.12f, blink, true));
			Assert.Equal(0, tile.CalculateFrameNumber(0.3f, blink, true));
			Assert.Equal(1, tile.CalculateFrameNumber(1.5f, 1f, true));

			var star = bank.FindSprite("star").FindFrame("base", 0, 0).Data;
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
			bank.TryRebuildAtlas();
			Assert.NotEqual(id, bank.atlasID);

			var tex = bank.Texture;
			var areas = frames.Select(f => f.Data.area).ToArray();
			for (int a = 0; a < areas.Length; a++)
			{
				var d = frames[a].Data;
				var r = areas[a];
				Assert.InRange(r.x, 1, bank.AtlasWidth - d.Width - 1);
				Assert.Equal(r.x / (float)bank.AtlasWidth, r.U1, 5);
				Assert.Equal((r.x + d.Width) / (float)bank.AtlasWidth, r.U2, 5);
				Assert.Equal((r.y + d.Height) / (float)bank.AtlasHeight, r.V1, 5);
				Assert.Equal(r.y / (float)bank.AtlasHeight, r.V2, 5);
				for (int b = a + 1; b < areas.Length; b++)
				{
					var o = areas[b];
					var e = frames[b].Data;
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
			// The star's top-left pixel: Brown, shade 7, mask 0, opaque.
			Assert.Equal(Encode(Hue.Brown, 7, 0, true), Texel(tex, areas[0].x, areas[0].y + 1));
		}

		[Fact]
		public void AtlasGrowsWhenFullAndRepacksUncachedFrames()
		{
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
			Assert.Null(star.Data.area);
			var area = bank.GetAreaForFrame(star);
			bank.TryRebuildAtlas();
			Assert.Same(area, star.Data.area);
			Assert.Equal(Encode(Hue.Brown, 7, 0, true), Texel(bank.Texture, area.x, area.y + 1));

			// Cached again before any rebuild, it keeps a place too.
			star.Uncache();
			area = bank.GetAreaForFrame(star);
			bank.TryRebuildAtlas();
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
					Assert.Equal(a.FindFrame(-1).ID, b.FindFrame(-1).ID);
					for (int f = 0; f < a.FrameCount; f++)
					{
						SpriteFrame fa = a.FindFrame(f), fb = b.FindFrame(f);
						Assert.Equal(new[] { fa.xofs, fa.yofs, fa.Width, fa.Height }, new[] { fb.xofs, fb.yofs, fb.Width, fb.Height });
						for (int j = 0; j < fa.Height; j++)
							for (int i = 0; i < fa.Width; i++)
							{
								SpritePixel pa = fa.Data.GetPixelAt(i, j), pb = fb.Data.GetPixelAt(i, j);
								Assert.Equal((pa.hue, pa.shade, pa.opaque), (pb.hue, pb.shade, pb.opaque));
							}
					}
				}
				var blink = back.FindSprite("cursor").FindTile("base").FindAnimation("blink");
				Assert.Equal(new[] { 0, 1 }, blink.Frames.Select(f => f.Number));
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
			Assert.Same(frame, bank.objects["target"].FindFrame("target", 0, 0));
			frame.Cache();
			bank.TryRebuildAtlas();

			var data = frame.Data;
			data.SetPixel(1, 0, Hue.Red, 7, true);
			data.DrawRect(2, 0, 3, 1, Hue.Blue, 2, false);
			data.UpdatePixels(frame);

			var area = data.area;
			var tex = bank.Texture;
			Assert.Equal(Encode(Hue.Red, 7, 0, true), Texel(tex, area.x + 1, area.y + 1));
			Assert.Equal(Encode(Hue.Gray, 3, 0, true), Texel(tex, area.x, area.y));
			foreach (var (x, y) in new[] { (2, 0), (3, 0), (2, 1), (3, 1) })
				Assert.Equal(Encode(Hue.Blue, 2, 0, false), Texel(tex, area.x + x, area.y + 1 - y));
		}
	}
}
