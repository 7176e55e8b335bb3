/*
 * Exercises the tile-map layer end to end. It loads a Tiled XML map through a loader that logs
 * every callback, streams 10 x 10 chunks around a moving centre, and builds collider shapes and
 * their Unity colliders. It also picks auto-tiles from neighbour samplers, generates Wang corner
 * and edge maps, and draws tiles and decals onto a canvas. Layer, CheckEdgeMap and Quads build
 * inputs and read results back. The drawing test starts its scene through StartTests, so it shares
 * that file's static host loop and screen state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.Tilemap;
using Lunar.UI;
using Lunar.Utils;
using UnityEngine;
using Xunit;
using Shape = Lunar.Tilemap.ColliderBox.ColliderShape;

namespace Lunar.Tests
{
	public class TilemapTests
	{
		/// <summary>
		/// Logs every load callback as a string, so the whole sequence and its order can be
		/// compared against one expected list.
		/// </summary>
		class MapLoader : TiledLoader
		{
			public List<string> calls = new List<string>();
			public override void OnStartLoad() { calls.Add("start"); }
			public override void OnFinishLoad() { calls.Add("finish"); }
			public override void OnLoadProperty(string name, string value) { calls.Add(name + "=" + value); }
			public override void OnLoadTile(TiledLayer layer, int x, int y, int ofs, int tileID, byte flags, ref TiledTile tile)
			{
				calls.Add(layer.Name + " " + x + "," + y + " " + tileID + " " + flags);
			}
		}

		static string Layer(string name, uint[] gids)
		{
			// Each GID becomes four bytes in BitConverter's machine order and is then zlib-packed.
			// The element hard-codes width 12 and height 3, so gids must hold 36 entries.
			var raw = gids.SelectMany(BitConverter.GetBytes).ToArray();
			var packed = new MemoryStream();
			// The using block disposes the ZLibStream before packed.ToArray is read, which writes
			// the compressed tail; MemoryStream.ToArray still works after the stream is closed.
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal))
				z.Write(raw, 0, raw.Length);
			return "<layer name=\"" + name + "\" width=\"12\" height=\"3\"><data encoding=\"base64\" compression=\"zlib\">\n   "
				+ Convert.ToBase64String(packed.ToArray()) + "\n  </data></layer>";
		}

		// Job 1: a 12 x 3 map with two layers and a csv one, which is refused; GIDs carry flip flags in their top byte.
		[Fact]
		public void TiledMapLoadsAndConvertsToChunks()
		{
			var ground = Enumerable.Range(0, 36).Select(i => (uint)(i + 1)).ToArray();
			// Flip flags sit in the top byte: index 1 (tile 1,0) gets 0x60, which the assertions
			// read as vertical plus diagonal, and index 35 (tile 11,2) gets 0x80, read as
			// horizontal.
			ground[1] |= 0x60000000;
			ground[35] |= 0x80000000;
			var top = new uint[36];
			// Index 22 is map tile (10, 1). The callback receives the full 300, but the stored
			// TiledTile keeps 300 % 256 = 44.
			top[22] = 300;
			var bank = SpriteBank.Instance;
			string folder = Path.Combine(Path.GetTempPath(), "lunar-tmx-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// The map has one property, a tileset reference, two packed layers separated by an
			// object group, and a csv layer that the loader must skip.
			File.WriteAllText(Path.Combine(folder, "level.xml"), "<?xml version=\"1.0\"?>\n<map><properties><property name=\"Music\" value=\"Theme1\"/></properties>"
				+ "<tileset firstgid=\"1\" source=\"terrain.tsx\"/>" + Layer("Ground", ground) + "<objectgroup name=\"things\"/>" + Layer("Top", top)
				+ "<layer name=\"Notes\" width=\"12\" height=\"3\"><data encoding=\"csv\">1,2,3</data></layer></map>");
			var loader = new MapLoader();
			try
			{
				Resources.Folder = folder;
				// A missing file makes Load return false.
				Assert.False(new MapLoader().Load("missing"));
				Assert.True(loader.Load("level"));
			}
			finally
			{
				// Restores the resource folder and deletes the temp files even when loading
				// throws.
				Resources.Folder = null;
				Directory.Delete(folder, true);
			}

			var expected = new List<string> { "start", "music=Theme1" };
			// Names arrive lowercased. For example, ground index 1 is logged as "ground 1,0 2 96"
			// (0x60 = 96), and index 35 as "ground 11,2 36 128".
			foreach (var (name, gids) in new[] { ("ground", ground), ("top", top) })
				for (int i = 0; i < 36; i++)
					expected.Add(name + " " + (i % 12) + "," + (i / 12) + " " + (gids[i] & 0xFFFFFF) + " " + (gids[i] >> 24));
			expected.Add("finish");
			Assert.Equal(expected, loader.calls);
			Assert.Equal(12, loader.Width);
			Assert.Equal(3, loader.Height);
			TiledTile t;
			loader.GetLayer("ground").GetTileAt(1, 0, out t);
			Assert.True(t.tileID == 2 && !t.flipHorizontal && t.flipVertical && t.flipDiagonal);
			loader.GetLayer("ground").GetTileAt(11, 2, out t);
			Assert.True(t.tileID == 36 && t.flipHorizontal && !t.flipVertical);
			loader.GetLayer("top").GetTileAt(10, 1, out t);
			Assert.Equal(300 % 256, t.tileID);
			Assert.Null(loader.GetLayer("notes"));
			var topLayer = loader.GetLayer("top");
			// Comparisons are by stored tile: two empty top cells match, a cell matches itself,
			// and 44 does not match an empty cell.
			Assert.Equal(new[] { true, true, false }, new[] { topLayer.TileCompare(0, 0, 5, 2), topLayer.TileCompare(10, 1, 10, 1), topLayer.TileCompare(10, 1, 0, 0) });

			// Chunk (1, 0) holds map columns 10 and 11; the rest lies outside the map.
			var chunk = loader.ConvertToChunk(new ChunkKey(1, 0));
			Assert.Equal(new ChunkKey(1, 0, 0), chunk.Key);
			for (int j = 0; j < 10; j++)
				for (int i = 0; i < 10; i++)
				{
					// Every in-map tile carries one piece per layer, including top pieces with ID
					// 0. For example, i = 1, j = 2 gives m = 35, the ground tile 36 flipped
					// horizontally.
					var pieces = chunk.GetTileAt(i, j).Layers;
					if (i >= 2 || j >= 3) { Assert.Empty(pieces); continue; }
					int m = 10 + i + 12 * j;
					Assert.Equal(new[] { (byte)ground[m], (byte)top[m] }, pieces.Select(p => p.tileID));
					Assert.Equal((ground[m] & 0x80000000) != 0, pieces[0].FlipHorizontal);
					Assert.Same(bank.FindSprite("terrain").FindLayer("base"), pieces[0].layer);
				}
			// Chunk (0, 0) tile (1, 0) is map tile (1, 0), which carries the vertical flip.
			Assert.True(loader.ConvertToChunk(new ChunkKey(0, 0)).GetTileAt(1, 0).Layers[0].FlipVertical);
		}

		class ChunkListener : ITileStreamerListener
		{
			public int changes;
			public void OnChunkChange() { changes++; }
		}

		// Job 2: the loader makes every global tile with (x + 2y) % 3 == 0 solid; tiles by floor, chunks of 10.
		[Fact]
		public void StreamerUpdatesReusesChunksAndWeighsTiles()
		{
			// C# % keeps the dividend's sign, so adding 3 and taking % again maps negatives into
			// 0..2. For example, (-1, 0) gives -1 → 2, which is not solid.
			Func<int, int, bool> solid = (gx, gy) => ((gx + 2 * gy) % 3 + 3) % 3 == 0;
			// Each chunk's loader turns local (x, y) into global coordinates with c.X * 10 + x, so
			// solidity is continuous across chunk borders.
			var streamer = new TileStreamer(c => c.Load((g, x, y) =>
			{
				if (solid(c.X * 10 + x, c.Y * 10 + y)) g.SetColliderBox(new ColliderBox(Shape.Center));
				return true;
			}));
			var listener = new ChunkListener();
			streamer.listener = listener;

			streamer.Update(0, 0);
			// A second Update at the same spot must not notify again.
			streamer.Update(0, 0);
			Assert.Equal(1, listener.changes);
			Assert.Equal(new ChunkKey(0, 0, 0), streamer.currentKey);
			Assert.True(streamer.currentChunk.Ready);
			var east = streamer.GetRelativeChunk(1, 0);
			Assert.Equal(new ChunkKey(1, 0), east.Key);
			// Repeated lookups of the same relative chunk return the same object.
			Assert.Same(east, streamer.GetRelativeChunk(1, 0));
			// Loading chunks -2..1 on both axes covers global tiles -20..19, the range checked
			// below.
			for (int cy = -2; cy <= 1; cy++)
				for (int cx = -2; cx <= 1; cx++)
					Assert.True(streamer.LoadChunk(streamer.GetRelativeChunk(cx, cy)));
			Assert.True(east.Ready);
			for (int ty = -20; ty < 20; ty++)
				for (int tx = -20; tx < 20; tx++)
				{
					// Solid tiles weigh -1 and open tiles weigh 1.
					Assert.Equal(solid(tx, ty) ? -1f : 1f, streamer.GetTileWeight(tx, ty, 0));
					// Floor division for negatives: tx = -1 gives 0 / 10 - 1 = -1, tx = -10 gives
					// -9 / 10 - 1 = -1, and tx = -11 gives -2.
					int cx = tx < 0 ? (tx + 1) / 10 - 1 : tx / 10, cy = ty < 0 ? (ty + 1) / 10 - 1 : ty / 10;
					Assert.Same(streamer.GetChunk(new ChunkKey(cx, cy)).GetTileAt(tx - 10 * cx, ty - 10 * cy), streamer.GetTile(tx, ty));
					Assert.Equal(new ChunkKey(cx, cy), streamer.WorldPosToChunkPos(tx, ty));
				}

			int lx, ly;
			ChunkKey key;
			streamer.currentFloor = 2;
			// (-0.5, 12.3) floors to global (-1, 12), which is local (9, 2) in chunk (-1, 1),
			// keyed on floor 2.
			streamer.GetLocalTileCoords(-0.5f, 12.3f, out lx, out ly, out key);
			Assert.Equal((9, 2, new ChunkKey(-1, 1, 2)), (lx, ly, key));
			streamer.GetGlobalTileCoords(-10.5f, 9.9f, out lx, out ly);
			Assert.Equal((-11, 9), (lx, ly));
			// Changing currentFloor makes the next Update at the same position a change, now keyed
			// (0, 0, 2).
			streamer.Update(0, 0);
			Assert.Equal(2, listener.changes);
			Assert.Equal(new ChunkKey(0, 0, 2), streamer.currentChunk.Key);

			// A warp moves the centre at once; the next Update there reloads and notifies.
			streamer.WarpToPosition(25, -3);
			// The warp takes tile coordinates: 25 → chunk 2 and -3 → chunk -1, and it clears the
			// current chunk until the next Update.
			Assert.Equal((2, -1), (streamer.currentX, streamer.currentY));
			Assert.Null(streamer.currentChunk);
			streamer.Update(2, -1);
			Assert.Equal(3, listener.changes);
			Assert.Equal(new ChunkKey(2, -1, 2), streamer.currentChunk.Key);

			var failing = new TileChunk(new ChunkKey(0, 0));
			// A tile callback returning false for some tiles makes Load report false and leaves
			// the chunk not ready.
			Assert.False(failing.Load((g, x, y) => x < 5));
			Assert.False(failing.Ready);
			// Distinct keys must give distinct IDs, checked here for a large x against y = 1.
			Assert.NotEqual(TileChunk.GetChunkID(999, 0, 0), TileChunk.GetChunkID(0, 1, 0));
		}

		// Job 3: each shape's cells are the union of the rows/columns its name lists (y = 0 is the top row).
		[Fact]
		public void ColliderShapesMergeAndColliders()
		{
			// Cells are (x, y) with y = 0 as the top row. Middle and Horizontal name the same row.
			var parts = new Dictionary<string, (int x, int y)[]>
			{
				["Up"] = new[] { (0, 0), (1, 0), (2, 0) }, ["Down"] = new[] { (0, 2), (1, 2), (2, 2) },
				["Left"] = new[] { (0, 0), (0, 1), (0, 2) }, ["Right"] = new[] { (2, 0), (2, 1), (2, 2) },
				["Vertical"] = new[] { (1, 0), (1, 1), (1, 2) }, ["Horizontal"] = new[] { (0, 1), (1, 1), (2, 1) },
				["Middle"] = new[] { (0, 1), (1, 1), (2, 1) }, ["Center"] = new[] { (1, 1) },
				["Cross"] = new[] { (1, 0), (1, 1), (1, 2), (0, 1), (2, 1) }, ["Empty"] = new (int, int)[0],
				["Full"] = Enumerable.Range(0, 9).Select(i => (i % 3, i / 3)).ToArray(),
			};
			foreach (Shape shape in Enum.GetValues(typeof(Shape)))
			{
				// Splits the enum name into capitalised words, so "UpDown" becomes Up and Down,
				// and the expected cells are their union. Any shape name containing a word missing
				// from parts would make the lookup throw.
				var words = System.Text.RegularExpressions.Regex.Matches(shape.ToString(), "[A-Z][a-z]+").Select(m => m.Value);
				var expected = words.SelectMany(w => parts[w]).Distinct().ToList();
				var box = new ColliderBox(shape);
				for (int i = 0; i < 9; i++)
					Assert.True(expected.Contains((i % 3, i / 3)) == box.IsSolidAt(i % 3, i / 3), shape + " cell " + i);
				Assert.Equal(expected.Count == 0, box.isEmpty());
				Assert.Equal(expected.Count == 9, box.isFull());
			}

			var merged = new ColliderBox(Shape.UpDown);
			// UpDown plus Center gives 7 cells; adding LeftRight fills (0,1) and (2,1), making 9.
			merged.Merge(new ColliderBox(Shape.Center));
			Assert.False(merged.isFull());
			merged.Merge(new ColliderBox(Shape.LeftRight));
			Assert.True(merged.isFull());

			// A tile keeps the box as bits; the colliders come from the box it gives back.
			var group = new TileGroup();
			group.SetColliderBox(new ColliderBox(Shape.Full));
			// SetColliderBox replaces the earlier box rather than merging with it, so after Full
			// then MiddleLeft, cell (2, 0) is open.
			group.SetColliderBox(new ColliderBox(Shape.MiddleLeft));
			Assert.True(group.IsSolidAt(0, 0) && group.IsSolidAt(2, 1) && !group.IsSolidAt(2, 0) && !group.IsSolidAt(1, 2));
			var tile = new GameObject("tile");
			// One child per solid cell, placed at (x / 3, (2 - y) / 3) on layer 7 in top-row-first
			// order: MiddleLeft's five cells give the five positions below. Each child is a third
			// wide with its offset at the cell centre.
			group.CreateColliderBox().CreateColliders(tile, 7);
			var third = 1f / 3f;
			var positions = tile.transform.Cast<Transform>().Select(t => (t.localPosition.x, t.localPosition.y)).ToList();
			Assert.Equal(new[] { (0f, 2 * third), (0f, third), (third, third), (2 * third, third), (0f, 0f) }, positions);
			Assert.All(tile.transform.Cast<Transform>(), t => Assert.Equal(7, t.gameObject.layer));
			var collider = tile.transform.GetChild(0).GetComponent<BoxCollider2D>();
			Assert.Equal((third, third, third / 2, third / 2), (collider.size.x, collider.size.y, collider.offset.x, collider.offset.y));
			var full = new GameObject("full");
			// A full box collapses to a single child covering the whole unit tile.
			new ColliderBox(Shape.Full).CreateColliders(full, 0);
			Assert.Equal(1, full.transform.childCount);
			Assert.Equal(new Vector3(1, 1, 0), full.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertices[2]);
			Assert.Equal(new Vector2(0.5f, 0.5f), full.transform.GetChild(0).GetComponent<BoxCollider2D>().offset);
			group.SetColliderBox(new ColliderBox(Shape.Empty));
			Assert.False(group.IsSolid());
		}

		// Job 4: a cell whose north (j + 1) and west neighbours connect.
		[Fact]
		public void AutoTilesFollowTheNeighbours()
		{
			var filled = new HashSet<(int, int)> { (5, 6), (4, 5) };
			// Only queries from (5, 5) can succeed, so just the cells listed in filled count as
			// connected neighbours.
			TileComparator sampler = (x1, y1, x2, y2) => x1 == 5 && y1 == 5 && filled.Contains((x2, y2));
			byte a, b, c, d;
			bool flip;

			// North-west outer corner: row 0, column 0 of the 16-wide sheet; the west side (A, D) is low.
			Assert.Equal(16 * 0 + 0, TilesetUtils.CalculateElevationTile(5, 5, sampler, false, out a, out b, out c, out d, out flip));
			Assert.Equal(new byte[] { 0, 1, 1, 0 }, new[] { a, b, c, d });
			Assert.True(flip);
			// Road: cardinals N|W; the piece changes with the SE diagonal, opposite the open sides.
			Assert.Equal(0, TilesetUtils.CalculateRoadTile(5, 5, sampler));
			// Adding the south-east diagonal (6, 4) turns road piece 0 into 2.
			filled.Add((6, 4));
			Assert.Equal(2, TilesetUtils.CalculateRoadTile(5, 5, sampler));
			filled.Remove((6, 4));

			// Wang corners: N lifts NW and NE, W lifts NW and SW.
			int mask = (1 << (int)WangCornerDirection.Northeast) | (1 << (int)WangCornerDirection.Southwest) | (1 << (int)WangCornerDirection.Northwest);
			Assert.Equal(mask, TilesetUtils.CalculateWangCornerTile(5, 5, sampler, true, out a, out b, out c, out d, out flip));
			Assert.Equal(new byte[] { 1, 1, 0, 1 }, new[] { a, b, c, d });
			// With the flag false, the index is the complement 15 - mask and the four corner bytes
			// invert.
			Assert.Equal(15 - mask, TilesetUtils.CalculateWangCornerTile(5, 5, sampler, false, out a, out b, out c, out d, out flip));
			Assert.Equal(new byte[] { 0, 0, 1, 0 }, new[] { a, b, c, d });

			filled.Clear();
			// With no neighbours, elevation gives 17 (row 1, column 1 of the 16-wide sheet) and
			// Wang corner gives 0.
			Assert.Equal(17, TilesetUtils.CalculateElevationTile(5, 5, sampler, false, out a, out b, out c, out d, out flip));
			Assert.Equal(0, TilesetUtils.CalculateWangCornerTile(5, 5, sampler, true, out a, out b, out c, out d, out flip));
		}

		/// <summary>
		/// Reads one corner bit of a Wang corner tile ID, indexed by the direction's enum value.
		/// </summary>
		static bool Corner(int id, WangCornerDirection d) => (id & (1 << (int)d)) != 0;

		// Job 5: corners agree across every shared edge (top = y - 1).
		[Fact]
		public void WangCornerMapTilesFitTheirNeighbours()
		{
			// A 7 x 5 map; neighbours to the right and below must share their touching corners.
			var map = new WangCornerMap(7, 5, 3);
			map.Generate();
			var ids = new HashSet<int>();
			for (int y = 0; y < 5; y++)
				for (int x = 0; x < 7; x++)
				{
					int id = map.GetTileAt(x, y).tileID;
					Assert.InRange(id, 0, 15);
					ids.Add(id);
					if (x < 6)
					{
						int r = map.GetTileAt(x + 1, y).tileID;
						Assert.Equal(Corner(id, WangCornerDirection.Northeast), Corner(r, WangCornerDirection.Northwest));
						Assert.Equal(Corner(id, WangCornerDirection.Southeast), Corner(r, WangCornerDirection.Southwest));
					}
					if (y < 4)
					{
						int s = map.GetTileAt(x, y + 1).tileID;
						Assert.Equal(Corner(id, WangCornerDirection.Southwest), Corner(s, WangCornerDirection.Northwest));
						Assert.Equal(Corner(id, WangCornerDirection.Southeast), Corner(s, WangCornerDirection.Northeast));
					}
				}
			// The generated map must use more than two distinct tiles, and a cell outside the grid
			// reads as -1.
			Assert.True(ids.Count > 2);
			Assert.Equal(-1, map.GetTileAt(7, 0).tileID);
		}

		// Cells reached from (0, 0) through edges open on both sides; fails on any one-sided or border edge.
		static int CheckEdgeMap(WangEdgeMap map, bool wrap, HashSet<(int, int, int)> exits)
		{
			// Direction index d matches bit 1 << d: 0 north (y - 1), 1 east, 2 south, 3 west.
			int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };
			int w = map.Width, h = map.Height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					for (int dir = 0; dir < 4; dir++)
					{
						bool open = (map.GetTileAt(x, y).tileID & (1 << dir)) != 0;
						int nx = x + dx[dir], ny = y + dy[dir];
						if (wrap) { nx = (nx + w) % w; ny = (ny + h) % h; }
						// An open side facing out of the grid is allowed only where an exit was
						// declared for that cell and direction.
						if (nx < 0 || ny < 0 || nx >= w || ny >= h)
							Assert.Equal(exits.Contains((x, y, dir)), open);
						else
							Assert.Equal(open, (map.GetTileAt(nx, ny).tileID & (1 << ((dir + 2) % 4))) != 0);
					}
			// Depth-first search from (0, 0) over open sides.
			var seen = new HashSet<(int, int)> { (0, 0) };
			var todo = new Stack<(int, int)>(seen);
			while (todo.Count > 0)
			{
				var (x, y) = todo.Pop();
				for (int dir = 0; dir < 4; dir++)
				{
					int nx = (x + dx[dir] + w) % w, ny = (y + dy[dir] + h) % h;
					// Without wrapping, a step counts only if the modulo left it unchanged,
					// meaning it stayed inside the grid.
					if ((map.GetTileAt(x, y).tileID & (1 << dir)) != 0 && (wrap || (x + dx[dir] == nx && y + dy[dir] == ny)) && seen.Add((nx, ny)))
						todo.Push((nx, ny));
				}
			}
			return seen.Count;
		}

		// Job 5: N = 1, E = 2, S = 4, W = 8; exits sit one cell outside the grid. Generate alone leaves some cells
		// unreachable for some seed; FixConnectivity joins them, across the borders where the map wraps.
		[Fact]
		public void WangEdgeMapsWithExitsOrWrapReachEveryCell()
		{
			foreach (bool wrap in new[] { false, true })
			{
				bool split = false;
				for (int seed = 0; seed < 20 && !split; seed++)
				{
					var map = new WangEdgeMap(6, 5, seed, wrap, wrap);
					var exits = new HashSet<(int, int, int)>();
					if (!wrap)
					{
						// AddExit(-1, 2) lies west of (0, 2) and AddExit(3, 5) lies south of (3,
						// 4), so those two border sides may be open.
						map.AddExit(-1, 2);
						map.AddExit(3, 5);
						exits.UnionWith(new[] { (0, 2, 3), (3, 4, 2) });
					}
					map.Generate();
					// split records whether some seed left cells unreachable before the fix; the
					// loop stops at the first such seed.
					split = CheckEdgeMap(map, wrap, exits) < 30;
					map.FixConnectivity();
					// After FixConnectivity, all 6 x 5 = 30 cells are reachable.
					Assert.Equal(30, CheckEdgeMap(map, wrap, exits));
					Assert.Equal(-1, map.GetTileAt(-1, 2).tileID);
					// With wrapping, some east-column cell opens east and some top-row cell opens
					// north; without it, the two are not both true.
					Assert.Equal(wrap, Enumerable.Range(0, 5).Any(y => (map.GetTileAt(5, y).tileID & 2) != 0)
						&& Enumerable.Range(0, 6).Any(x => (map.GetTileAt(x, 0).tileID & 1) != 0));
				}
				Assert.True(split);
			}
		}

		class TileView : GameView
		{
			public TileChunk chunk;
			public TileMapRenderer map;
			public CanvasRenderMode mode = CanvasRenderMode.Render2D;
			public override void Render(ref RenderAttributes attr)
			{
				// Works on a copy so that changing renderMode does not alter the attributes passed
				// in.
				var a = attr;
				a.renderMode = mode;
				if (chunk != null)
					ChunkBuilder.RenderTile(2, 4, canvas, chunk, 10, 0, Palette.Layer.A, a);
				if (map != null)
					map.Render(a);
			}
		}

		// Lower-left corner of each drawn quad, in world units.
		static List<(float, float)> Quads(GraphicCanvas canvas)
		{
			// Groups vertices in fours, takes each quad's lowest corner, divides by 16 pixels per
			// unit and adds the camera position to get world tiles, sorted.
			var v = StartTests.Drawn(canvas).vertices;
			return Enumerable.Range(0, v.Length / 4).Select(q => v.Skip(4 * q).Take(4))
				.Select(q => (q.Min(p => p.x) / 16 + canvas.Camera.X, q.Min(p => p.y) / 16 + canvas.Camera.Y)).OrderBy(p => p).ToList();
		}

		// Job 6: tile (2, 4) of a chunk drawn at x + 10 holds pieces 5 and 7, the second with a shadow;
		// then a streamed map where the loader puts a piece on every tile with (3x + 2y) % 7 == 0.
		[Fact]
		public void TilesAndDecalsAreDrawnOnTheCanvas()
		{
			var player = StartTests.StartScene(1).FindPlayer(0);
			var canvas = player.Canvas;
			var view = new GameObject("tiles").AddComponent<TileView>();
			view.transform.SetParent(player.transform);
			StartTests.Frames(1);
			canvas.Camera.X = 10;
			canvas.Camera.Y = 2;
			var terrain = SpriteBank.Instance.FindSprite("terrain").FindLayer("base");
			view.chunk = new TileChunk(new ChunkKey(1, 0));
			var group = view.chunk.GetTileAt(2, 4);
			group.AddPiece(new TilePiece(terrain) { tileID = 5 });
			group.AddPiece(new TilePiece(terrain) { tileID = 7, HasShadow = true });
			StartTests.Frames(1);

			var color = StartTests.Drawn(canvas);
			var v = color.vertices;
			Assert.Equal(8, v.Length);
			// Both pieces share tile (12, 4), and the second piece is drawn at a lower z than the
			// first.
			Assert.Equal(new[] { (12f, 4f), (12f, 4f) }, Quads(canvas));
			Assert.True(v[4].z < v[0].z);
			Assert.Equal(terrain.FindTile(5).FindFrame(0).Data.area.U1, color.uv.Take(4).Min(u => u.x));
			Assert.Equal(terrain.FindTile(7).FindFrame(0).Data.area.U1, color.uv.Skip(4).Min(u => u.x));
			var shade = StartTests.Drawn(canvas, "Shadow").vertices;
			Assert.Equal(4, shade.Length);
			// The shadow's lowest y is (4 - 2 - 2) * 16 = 0 pixels: tile 4, minus camera 2, minus
			// a two-tile drop.
			Assert.Equal((4f - 2 - 2) * 16, shade.Min(p => p.y));

			view.chunk = null;
			// The same sign correction as in the streamer test, with mod 7, keeps negative
			// coordinates in 0..6.
			Func<int, int, bool> filled = (gx, gy) => ((3 * gx + 2 * gy) % 7 + 7) % 7 == 0;
			view.map = new TileMapRenderer(player);
			view.map.streamer = new TileStreamer(c => c.Load((g, x, y) =>
			{
				if (filled(c.X * 10 + x, c.Y * 10 + y)) g.AddPiece(new TilePiece(terrain) { tileID = 1 });
				return true;
			}));
			canvas.Camera.X = -13;
			canvas.Camera.Y = 4;
			// The marked tile (-7, 7) is filled but is left out of the drawn tiles below.
			view.map.MarkPos(-7, 7);
			// No decal is made without a sprite layer.
			Assert.Null(view.map.AddDecal(0, 0, null, new SpriteColorScheme()));
			Assert.NotNull(view.map.AddDecal(-5, 10, terrain, SpriteColorScheme.Colorize(Hue.Red, 2), 2));
			StartTests.Frames(1);
			// The decal's four channels are baked as hue * 16 + shade + 8.
			byte red = (int)Hue.Red * 16 + 2 + 8;
			Assert.Contains(new Color32(red, red, red, red), StartTests.Drawn(canvas).colors32);

			// The canvas is 320 x 256: 20 x 16 tiles, plus one before and two after on each axis.
			var tiles = new List<(float, float)>();
			for (int gy = 4 - 1; gy <= 4 + 17; gy++)
				for (int gx = -13 - 1; gx <= -13 + 21; gx++)
					if (filled(gx, gy) && (gx, gy) != (-7, 7))
						tiles.Add((gx, gy));
			// The decal's quad sits at (-5.5, 9.5) alongside the tiles. It is gone after eight
			// more frames, or two seconds.
			Assert.Equal(tiles.Append((-5.5f, 9.5f)).OrderBy(p => p), Quads(canvas));
			StartTests.Frames(8);
			Assert.Equal(tiles.OrderBy(p => p), Quads(canvas));

			// In 3D each of the 3 x 3 chunks around the camera's chunk (-2, 0) (x -13 lies in -20..-11) is one mesh object;
			// moving one chunk east, to x -3 in chunk -1, hides the column left two chunks behind.
			view.mode = CanvasRenderMode.Render3D;
			StartTests.Frames(1);
			canvas.Camera.X = -3;
			StartTests.Frames(1);
			// Chunk objects named Chunk_<x>_<y> under the world folder: columns -3..0 by rows
			// -1..1. Column -3 stays but is inactive, and every chunk mesh must be non-empty.
			var objects = canvas.WorldFolder.Cast<Transform>().Where(t => t.name.StartsWith("Chunk_")).ToList();
			var expected = from cy in new[] { -1, 0, 1 } from cx in new[] { -3, -2, -1, 0 } select "Chunk_" + cx + "_" + cy;
			Assert.Equal(expected.OrderBy(n => n), objects.Select(t => t.name).OrderBy(n => n));
			Assert.All(objects, t => Assert.Equal(!t.name.StartsWith("Chunk_-3_"), t.gameObject.activeSelf));
			Assert.All(objects, t => Assert.NotEmpty(t.GetComponent<MeshFilter>().sharedMesh.vertices));
		}
	}
}
