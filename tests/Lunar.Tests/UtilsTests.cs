using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Lunar.Utils;
using Lunar.XML;
using UnityEngine;
using Xunit;

namespace Lunar.Tests
{
	public class UtilsTests
	{
		[Fact]
		public void XmlRoundTripKeepsAttributesTextAndNesting()
		{
			var root = XMLReader.ReadFromString("<atlas name=\"ui\" size=\"42\"><node name=\"a\"><data id=\"7\">  0123  </data></node><node name=\"b\"/></atlas>");
			root.AddValue("count", 3);
			root.AddValue("visible", true);
			root.AddValue("hint", null);

			var back = XMLReader.ReadFromString(XMLWriter.WriteToString(root));

			Assert.Equal("atlas", back.Name);
			Assert.Equal("ui", back.ReadString("name", null));
			Assert.Equal(42, back.ReadInt("size", 0));
			Assert.Equal(3, back.ReadInt("count", 0));
			Assert.True(back.ReadBool("visible", false));
			Assert.Equal(string.Empty, back.ReadString("hint", "x"));
			Assert.Equal(-1, back.ReadInt("missing", -1));
			Assert.Equal(new[] { "node", "node", "count", "visible", "hint" }, back.Children.Select(c => c.Name));
			var data = back.Children[0].GetNode("data");
			Assert.Equal("0123", data.Value);
			Assert.Equal("7", data.GetNode("id").Value);
			Assert.Null(back.Children[1].GetNode("data"));
			Assert.Equal("b", back.Children[1].ReadString("name", null));
		}

		[Fact]
		public void XmlFromResourcesHoldsTheRootElementOrIsNull()
		{
			string folder = Path.Combine(Path.GetTempPath(), "lunar-xml-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "level.xml"), "<?xml version=\"1.0\"?>\n<map width=\"3\"><layer name=\"ground\"/></map>");
			try
			{
				Resources.Folder = folder;
				var map = XMLReader.ReadFromResources("level").GetNode("map");
				Assert.Equal(3, map.ReadInt("width", 0));
				Assert.Equal("ground", map.GetNode("layer").ReadString("name", null));
				Assert.Null(XMLReader.ReadFromResources("missing"));
			}
			finally
			{
				Resources.Folder = null;
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void EaseReachesTargetAtEndAndFinishesOnce()
		{
			var ease = new EaseValue(new Clock(), 2f);
			int finished = 0;
			ease.Transition(10f, 1f).OnFinish(() => finished++);

			HostLoop.Frame(0.5f);
			Assert.Equal(6f, ease.Value, 3);
			Assert.True(ease.Active);
			Assert.Equal(0, finished);

			HostLoop.Frame(0.6f);
			Assert.Equal(10f, ease.Value);
			Assert.Equal(1, finished);
			Assert.False(ease.Active);
			Assert.Equal(10f, ease.GetValue());
			Assert.Equal(1, finished);
		}

		[Fact]
		public void EaseCallsChangeOnNewValuesAndWaitsForDelay()
		{
			int changes = 0;
			var ease = new EaseValue(new Clock(), 0f, () => changes++);
			ease.SetValue(1f);
			Assert.Equal(1, changes);

			ease.Transition(3f, 1f, 0.5f, EaseMode.Single, EasingType.Linear);
			HostLoop.Frame(0.25f);
			Assert.Equal(1f, ease.Value);
			Assert.Equal(1, changes);

			HostLoop.Frame(0.75f);
			Assert.Equal(2f, ease.Value, 3);
			Assert.Equal(2, changes);
			Assert.Equal(2f, ease.Value, 3);
			Assert.Equal(2, changes);
		}

		[Fact]
		public void DualEaseGoesToTargetAndBack()
		{
			var ease = new EaseValue(new Clock(), 1f);
			ease.Transition(5f, 2f, 0f, EaseMode.Dual, EasingType.Linear);

			HostLoop.Frame(1f);
			Assert.Equal(5f, ease.Value, 3);
			HostLoop.Frame(0.5f);
			Assert.Equal(3f, ease.Value, 3);
			HostLoop.Frame(0.6f);
			Assert.Equal(1f, ease.Value);
			Assert.False(ease.Active);
		}

		[Fact]
		public void RandomGeneratorRepeatsPerSeedAndRemovesPickedItems()
		{
			var a = new RandomGenerator(1234);
			var b = new RandomGenerator(1234);
			var first = Enumerable.Range(0, 50).Select(_ => a.RandomInt(0, 256)).ToList();
			Assert.Equal(first, Enumerable.Range(0, 50).Select(_ => b.RandomInt(0, 256)));
			Assert.All(first, v => Assert.InRange(v, 0, 255));
			Assert.True(first.Distinct().Count() > 10);

			var list = Enumerable.Range(0, 10).ToList();
			var picked = new List<int>();
			while (list.Count > 0)
			{
				int count = list.Count;
				int item = a.RandomItem(list, true);
				Assert.Equal(count - 1, list.Count);
				Assert.DoesNotContain(item, list);
				picked.Add(item);
			}
			Assert.Equal(Enumerable.Range(0, 10), picked.OrderBy(x => x));

			var kept = new List<int> { 4, 5 };
			Assert.Contains(a.RandomItem(kept, false), new[] { 4, 5 });
			Assert.Equal(2, kept.Count);
		}

		[Fact]
		public void Crc32GivesTheCheckValue()
		{
			Assert.Equal(0xCBF43926u, CRC32.GetCRC32("123456789"));
		}

		[Fact]
		public void VarIntsRoundTripInSevenBitGroups()
		{
			var values = new ulong[] { 0, 127, 128, 300, uint.MaxValue, ulong.MaxValue };
			var stream = new MemoryStream();
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
				foreach (var v in values) DataUtility.WriteVarInt(writer, v);

			// 1 + 1 + 2 + 2 + 5 + 10 bytes; 300 is 0xAC 0x02.
			Assert.Equal(21, stream.Length);
			Assert.Equal(new byte[] { 0xAC, 0x02 }, stream.ToArray().Skip(4).Take(2));
			stream.Position = 0;
			using (var reader = new BinaryReader(stream))
				Assert.Equal(values, values.Select(_ => DataUtility.ReadVarInt(reader)));
		}

		[Fact]
		public void CompressedDataRoundTrips()
		{
			var data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("tile data 0123 ", 40)));
			var packed = DataUtility.Compress(data);
			Assert.True(packed.Length < data.Length);
			Assert.Equal(data, DataUtility.Decompress(packed, false));

			// A zlib stream in indented Base64, as a Tiled map holds it.
			var zlib = new MemoryStream();
			using (var z = new ZLibStream(zlib, CompressionLevel.Optimal)) z.Write(data, 0, data.Length);
			string text = Convert.ToBase64String(zlib.ToArray());
			text = "\n   " + text.Substring(0, 10) + "\n   " + text.Substring(10) + "\n  ";
			Assert.Equal(data, DataUtility.Decompress(DataUtility.Base64Decode(text), true));
		}

		[Fact]
		public void PackerPlacesWithoutOverlapAndCountsWhatDoesNotFit()
		{
			var packer = new RectanglePacker<string>();
			var sizes = new Dictionary<string, (int w, int h)>();
			for (int i = 0; i < 12; i++) sizes["r" + i] = (6 + i * 3 % 11, 4 + i * 7 % 9);
			sizes["huge"] = (65, 10);
			foreach (var kv in sizes) packer.AddRect(kv.Value.w, kv.Value.h, kv.Key);

			Assert.Equal(1, packer.Pack(0, 0, 64, 64));
			Assert.False(packer.GetRect("huge", out _, out _));

			var placed = new List<(int x, int y, int w, int h)>();
			foreach (var kv in sizes.Where(kv => kv.Key != "huge"))
			{
				Assert.True(packer.GetRect(kv.Key, out int x, out int y));
				Assert.True(x >= 0 && y >= 0 && x + kv.Value.w <= 64 && y + kv.Value.h <= 64);
				foreach (var o in placed)
					Assert.False(x < o.x + o.w && o.x < x + kv.Value.w && y < o.y + o.h && o.y < y + kv.Value.h);
				placed.Add((x, y, kv.Value.w, kv.Value.h));
			}

			// Too many for the area: the count of those left out comes back.
			packer.ClearRects();
			for (int i = 0; i < 5; i++) packer.AddRect(30, 30, "s" + i);
			Assert.Equal(1, packer.Pack(0, 0, 64, 64));
		}
	}
}
