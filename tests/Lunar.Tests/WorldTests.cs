/*
 * Builds a small generated world on the engine's World, WorldZone, WorldChunk and WorldEntity
 * bases and checks it end to end. TestWorld lays out two surface zones and a dungeon, and TestZone
 * turns each generated tile into wall, water or grass. Every spawn is recorded in the world's
 * shared spawned list. Thing is the entity that moves, collides and is found on the grid. The
 * tests check that a seed regenerates the same layout, that movement slides along solid positions,
 * that the map and radar draw, that a scripted interaction steps through waits and a prompt, and
 * that an inventory feeds a hotkey bar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lunar.Core;
using Lunar.Gameplay;
using Lunar.Graphics;
using Lunar.Sprites;
using Lunar.Tilemap;
using Lunar.UI;
using Lunar.Utils;
using UnityEngine;
using Xunit;
using static Lunar.Tests.StartTests;

namespace Lunar.Tests
{
	/// <summary>
	/// GenerateTile only ever chooses Wall, Water or Grass; it never chooses Void.
	/// </summary>
	public enum Ground { Void, Wall, Grass, Water }
	public enum Act { Idle, Walk }

	/// <summary>
	/// A game's world: zone A at (AX, AY) 3×2 chunks, zone B 2×2 east of it, and a 3×2 dungeon
	/// under A. Walls on the zone borders and closed chunks, water where the noise is low.
	/// </summary>
	public class TestWorld : World<Ground, Act>
	{
		/// <summary>
		/// Chunk coordinates of zone A's corner; the map test also uses them as the key of the
		/// visited chunk.
		/// </summary>
		public const int AX = 2, AY = 1;
		/// <summary>
		/// Static, so it must be set before a world is built or rebuilt; each test sets it first
		/// because an earlier test may have changed it.
		/// </summary>
		public static uint Seed = 7;
		/// <summary>
		/// Every object and stairs the zones spawn, in spawn order; Signature reads it.
		/// </summary>
		public List<Thing> spawned = new List<Thing>();
		/// <summary>
		/// When set, this replaces tile solidity in isSolidPosition, so movement tests can place
		/// walls by coordinate.
		/// </summary>
		public Func<float, float, bool> solid;

		public TestWorld(PlayerInstance player) : base(player) { }

		/// <summary>
		/// Zones come in the order RebuildZones adds them: A first, B second, the dungeon third.
		/// </summary>
		public TestZone A => (TestZone)Zones.First();
		public TestZone B => (TestZone)Zones.ElementAt(1);

		protected override bool LoadChunk(TileChunk chunk) { return false; }

		/// <summary>
		/// Each zone's seed is derived from Seed (Seed, Seed + 1, Seed + 2), so one value fixes the
		/// whole world; B is joined to A's east edge and the dungeon is laid out under A.
		/// </summary>
		protected override void RebuildZones()
		{
			// Cleared first so a rebuild lists only its own spawns, and Signature after Rebuild
			// matches the first build.
			spawned.Clear();
			var a = new TestZone(this, Seed);
			a.SetLayout(AX, AY, 3, 2);
			AddZone(a);
			var b = new TestZone(this, Seed + 1);
			b.SetLayout(WangEdgeDirection.East, a, 2, 2, 0);
			AddZone(b);
			var d = new TestZone(this, Seed + 2);
			d.SetLayoutAsDungeon(a, 3, 2, 0, 0);
			AddZone(d);
		}

		/// <summary>
		/// Grass tiles with adjCount of 8 and rand2 under 40 become Inside spawn spots; every other
		/// tile keeps its spawn class.
		/// </summary>
		public override void PrepareTile(int x, int y, ref WorldChunk<Ground, Act>.Tile tile, int adjCount)
		{
			if (tile.kind == Ground.Grass && adjCount == 8 && tile.rand2 < 40)
				tile.spawnClass = ChunkSpawnClass.Inside;
		}

		public override bool isSolidPosition(float x, float y, int floor, bool flying)
		{
			// Movement tests supply solid by position; without it, the answer is the solid flag of
			// the tile under the floored point, so 6.9 reads tile 6 and -0.1 reads tile -1.
			if (solid != null)
				return solid(x, y);
			return GetTileAt(Mathf.FloorToInt(x), Mathf.FloorToInt(y), floor).solid;
		}
	}

	public class TestChunk : WorldChunk<Ground, Act>
	{
		public TestChunk(WorldZone<Ground, Act> zone, ChunkKey key, int tileID, int variationID, RandomGenerator rnd) : base(zone, key, tileID, variationID, rnd) { }
		protected override bool LoadTile(TileGroup tileGroup, int i, int j) { return false; }
	}

	public class TestZone : WorldZone<Ground, Act>
	{
		/// <summary>
		/// Target floor of every SpawnStairs call, in call order; the seed test expects exactly
		/// one, -1, for zone A.
		/// </summary>
		public List<int> stairTargets = new List<int>();

		public TestZone(World<Ground, Act> world, uint seed) : base(world, seed) { }

		TestWorld world => (TestWorld)World;

		protected override WorldChunk<Ground, Act> CreateChunk(ChunkKey key, int tileID, int variationID)
		{
			return new TestChunk(this, key, tileID, variationID, rndGen);
		}

		public override void GenerateTile(WorldChunk<Ground, Act> chunk, ref WorldChunk<Ground, Act>.Tile tile, SpritePixel pixel, int tx, int ty)
		{
			// Border tiles and chunks with TileID 0 become Wall; otherwise Perlin noise under 0.35
			// gives Water and anything else gives Grass.
			tile.kind = tile.border || chunk.TileID == 0 ? Ground.Wall : tile.perlin < 0.35f ? Ground.Water : Ground.Grass;
			// Only grass on an opaque pixel is walkable; walls, water and grass on a transparent
			// pixel are solid.
			tile.solid = tile.kind != Ground.Grass || !pixel.opaque;
		}

		/// <summary>
		/// Every spawn, whatever its chunk, index or class, is a fresh Thing on this zone's grid,
		/// added to the world's shared list.
		/// </summary>
		public override WorldEntity<Ground, Act> SpawnObject(WorldChunk<Ground, Act> chunk, int index, ChunkSpawnClass kind)
		{
			var thing = new Thing();
			thing.Reinit(grid, playerInstance);
			world.spawned.Add(thing);
			return thing;
		}

		/// <summary>
		/// Stairs are Things with the stairs flag set, so tests can separate them from ordinary
		/// spawns in spawned.
		/// </summary>
		public override WorldEntity<Ground, Act> SpawnStairs(int targetFloor)
		{
			stairTargets.Add(targetFloor);
			var stairs = new Thing { stairs = true };
			stairs.Reinit(grid, playerInstance);
			world.spawned.Add(stairs);
			return stairs;
		}

		/// <summary>
		/// One inside spawn per chunk and none outside; the seed test finds one spawn in each chunk
		/// that has an Inside tile.
		/// </summary>
		public override void GetSpawnCountForChunk(WorldChunk<Ground, Act> chunk, out int insideCount, out int outsideCount)
		{
			insideCount = 1;
			outsideCount = 0;
		}
	}

	/// <summary>
	/// A square box of half-size half around its position, with collidability and radar hue
	/// settable per test; the parameterless form, used by zone spawns, leaves the box to the
	/// caller.
	/// </summary>
	public class Thing : WorldEntity<Ground, Act>
	{
		public bool stairs, collidable = true;
		public Hue hue = Hue.None;

		public Thing() { }

		public Thing(TestWorld world, PlayerInstance player, float x, float y, float half = 0.5f)
		{
			Reinit(world.grid, player);
			// Box corners are relative to the position, so the default half of 0.5 gives a unit
			// square centred on (x, y).
			_rectX1 = _rectY1 = -half;
			_rectX2 = _rectY2 = half;
			SetPosition(x, y);
		}

		public override bool IsCollidable() { return collidable; }
		public override Hue GetRadarHue() { return hue; }
		public override void Serialize(BinaryWriter writer) { }
		public override void Unserialize(BinaryReader reader) { }

		/// <summary>
		/// Returns whether the entity moved, which is false for a zero step and for a fully blocked
		/// one.
		/// </summary>
		public bool Move(TestWorld world, float dx, float dy) { return TryMove(world, dx, dy, true, false); }

		/// <summary>
		/// Returns the entity that CheckEntitiesNear reports on this entity's grid, optionally
		/// narrowed by filter, or null; the reported distance is dropped.
		/// </summary>
		public Thing Nearest(Func<WorldEntity<Ground, Act>, bool> filter = null)
		{
			WorldEntity<Ground, Act> nearest;
			float distance;
			CheckEntitiesNear(Grid, out nearest, out distance, filter);
			return (Thing)nearest;
		}
	}

	/// <summary>
	/// Uses the default palette for every zone and draws radar dots only once radar is set.
	/// </summary>
	public class TestMap : WorldMapWidget<Ground, Act>
	{
		public RadarRenderer<Ground, Act> radar;
		public Thing target;

		public override SpriteColorScheme GetPalette(WorldZone<Ground, Act> zone) { return SpriteColorScheme.Default; }

		public override void RenderIcons(RenderAttributes attributes)
		{
			if (radar != null)
				radar.Render(attributes, target);
		}
	}

	public class TestInteraction : WorldInteraction<Ground, Act>
	{
		public List<string> log = new List<string>();

		public TestInteraction(PlayerInstance player) : base(player) { }

		/// <summary>
		/// Step 0: a timed wait of a second; step 1: a prompt ("yes" to 3, "no" to 4); 3 and 4 stop.
		/// </summary>
		public override bool Update()
		{
			// Nothing advances while the interaction is inactive or waiting for a key or a timed
			// Wait, and every path returns Active so the caller knows whether to keep updating.
			if (!Active || ShouldWait())
				return Active;
			switch (Index)
			{
				case 0:
					// Wait and GoTo run in the same update, so the index becomes 1 at once, but
					// case 1 runs only after the second has passed.
					Wait(1f);
					GoTo(1);
					break;
				case 1:
					// Icon, choices and text are all set before GoTo(2); the log then shows text,
					// expression and icon 3 once the dialog goes out.
					SetDialogIcon(3);
					Prompt(new Dictionary<string, int> { { "yes", 3 }, { "no", 4 } });
					ShowDialog("Pick");
					GoTo(2);
					break;
				// Index 2 is held while the prompt waits; once the prompt sends the interaction to
				// 3 or 4, this case stops it.
				default:
					Stop();
					break;
			}
			return Active;
		}

		/// <summary>
		/// Each hook logs what it receives, so tests can check which dialog parts arrive and in
		/// what order.
		/// </summary>
		protected override void UnqueueText(string text) { log.Add("text " + text); }
		protected override void UnqueueFont(string font) { log.Add("font " + font); }
		protected override void UnqueueFace(string face) { log.Add("face " + face); }
		protected override void UnqueueExpression(string expression) { log.Add("expression " + expression); }
		protected override void UnqueueIcon(int iconID) { log.Add("icon " + iconID); }
	}

	public class WorldTests
	{
		/// <summary>
		/// Everything the seed decides: chunk tiles, every tile of both floors, the spawns.
		/// </summary>
		static string Signature(TestWorld world)
		{
			var text = new StringBuilder();
			foreach (var zone in world.Zones)
				foreach (var chunk in zone.Chunks.OrderBy(c => c.Key.ToString()))
					text.Append(chunk.Key).Append(chunk.TileID).Append(chunk.stairX).Append(';');
			// Floor 0 holds both surface zones; floor -1 is the dungeon.
			foreach (int f in new[] { 0, -1 })
			{
				int x1, y1, x2, y2;
				world.GetFloor(f).GetTileRect(out x1, out y1, out x2, out y2);
				for (int y = y1; y <= y2; y++)
					for (int x = x1; x <= x2; x++)
					{
						var t = world.GetTileAt(x, y, f);
						// Kind, rand, spawn class and border flag of every tile in the floor's
						// tile rectangle, both ends inclusive.
						text.Append((int)t.kind).Append(t.rand).Append((int)t.spawnClass).Append(t.border ? 'b' : '.');
					}
			}
			// Spawn positions and floors in spawn order, so a change in that order also changes
			// the signature.
			foreach (var e in world.spawned)
				text.Append(e.PositionX).Append(',').Append(e.PositionY).Append(e.Floor).Append(';');
			return text.ToString();
		}

		[Fact]
		public void ASeedGeneratesTwoZonesAndADungeonTheSameWayEveryTime()
		{
			// Set before the world is built, since RebuildZones reads it.
			TestWorld.Seed = 3;
			var world = new TestWorld(null);
			TestZone a = world.A, b = world.B;

			// B sits east of A past one border column; the exit cell on that column joins them.
			Assert.Equal(a.maxX + 2, b.minX);
			int exitX = a.maxX + 1, exitY = a.minY + 1;
			Assert.Equal(10, world.GetChunkAt(exitX, exitY, 0).TileID);
			Assert.Same(b, world.GetChunkAt(exitX, exitY, 0).Zone);
			Assert.Same(a, world.GetChunkAt(exitX, exitY - 1, 0).Zone);
			// Each zone owns its rectangle and closing ring, less the ring cells the other made first.
			Assert.Equal((3 + 2) * (2 + 2) - 1, a.Chunks.Count());
			Assert.Equal((2 + 2) * (2 + 2) - 3, b.Chunks.Count());
			// The link marks the chunks on both sides of the exit (pass 3, in world coordinates).
			var beyond = world.GetChunkAt(exitX + 1, exitY, 0);
			Assert.False(beyond.edgeLeft);
			Assert.Same(a, beyond.adjancentZone);
			Assert.Same(b, world.GetChunkAt(exitX - 1, exitY, 0).adjancentZone);

			// Every chunk wrote its 100 tiles; the zone's border strip is two tiles on every side.
			foreach (var zone in world.Zones)
				foreach (var chunk in zone.Chunks)
					chunk.ForEachTile((tile, i, j) => Assert.Same(chunk, tile.chunk));
			// Ten tiles per chunk: bx and ex are the first and last tile columns of A, and by is a
			// row halfway up A's bottom chunk row; each check walks three tiles in from an edge.
			int bx = a.minX * 10, by = a.minY * 10 + 5, ex = a.maxX * 10 + 9, ey = a.maxY * 10 + 9;
			Assert.Equal(new[] { true, true, false }, new[] { bx, bx + 1, bx + 2 }.Select(x => world.GetTileAt(x, by, 0).border));
			Assert.Equal(new[] { true, true, false }, new[] { ex, ex - 1, ex - 2 }.Select(x => world.GetTileAt(x, by, 0).border));
			Assert.Equal(new[] { true, true, false }, new[] { ey, ey - 1, ey - 2 }.Select(y => world.GetTileAt(bx + 5, y, 0).border));

			// One spawn per chunk that has an Inside tile, at the centre of such a tile.
			var things = world.spawned.Where(e => !e.stairs).ToList();
			// Expected spawns: one for each chunk holding at least one Inside tile, matching the
			// single inside spawn per chunk.
			int expected = world.Zones.SelectMany(z => z.Chunks).Count(c =>
			{
				bool any = false;
				c.ForEachTile((tile, i, j) => any |= tile.spawnClass == ChunkSpawnClass.Inside);
				return any;
			});
			Assert.True(expected > 0);
			Assert.Equal(expected, things.Count);
			foreach (var e in things)
			{
				// Spawns sit at tile centres, so x minus its floor is 0.5.
				Assert.Equal(0.5f, e.PositionX - Mathf.Floor(e.PositionX));
				var tile = world.GetTileAt(Mathf.FloorToInt(e.PositionX), Mathf.FloorToInt(e.PositionY), e.Floor);
				Assert.Equal(ChunkSpawnClass.Inside, tile.spawnClass);
				Assert.Equal(tile.zone.Floor, e.Floor);
			}

			// Stairs join a dead end of A to the dungeon chunk below it.
			var stairs = world.spawned.Where(e => e.stairs).OrderByDescending(e => e.Floor).ToList();
			Assert.Equal(new[] { 0, -1 }, stairs.Select(e => e.Floor));
			Assert.Equal(new[] { -1 }, a.stairTargets);
			// Tile coordinates divided by 10 give the chunk key of the upper stairs.
			var top = world.GetChunkAt(Mathf.FloorToInt(stairs[0].PositionX / 10), Mathf.FloorToInt(stairs[0].PositionY / 10), 0);
			Assert.True(DungeonUtils.IsDeadEnd(top.TileID));
			Assert.True(DungeonUtils.IsDeadEnd(world.GetChunkAt(top.Key.X, top.Key.Y, -1).TileID));
			// stairX is the tile column inside the chunk; adding half a tile puts the stairs at
			// that tile's centre.
			Assert.Equal(top.Key.X * 10 + top.stairX + 0.5f, stairs[0].PositionX);
			Assert.Equal(stairs[0].PositionX, stairs[1].PositionX);
			Assert.Equal(stairs[0].PositionY, stairs[1].PositionY);

			// The same seed must give the same signature from a new world and after Rebuild, and
			// Seed 8 must change it.
			string first = Signature(world);
			Assert.Equal(first, Signature(new TestWorld(null)));
			world.Rebuild();
			Assert.Equal(first, Signature(world));
			TestWorld.Seed = 8;
			Assert.NotEqual(first, Signature(new TestWorld(null)));
		}

		[Fact]
		public void EntitiesMoveAndSlideAndTheGridFindsThemNearbyAndOnScreen()
		{
			var player = StartScene(1).FindPlayer(0);
			Frames(1);
			TestWorld.Seed = 7;
			var world = new TestWorld(player);
			// No walls at first; each later block swaps solid to place a wall by coordinate.
			world.solid = (x, y) => false;
			// A unit box centred at (5.5, 5.5), spanning 5 to 6 on each axis.
			var mover = new Thing(world, player, 5.5f, 5.5f);

			Assert.True(mover.Move(world, 0.1f, 0));
			Assert.Equal(5.6f, mover.PositionX, 4);
			Assert.False(mover.Move(world, 0, 0));
			Assert.True(mover.Move(world, -0.1f, 0.1f));
			// A diagonal step is scaled by about 0.707 on each axis, so its length stays 0.1.
			Assert.Equal(5.6f - 0.1f * 0.707f, mover.PositionX, 4);
			Assert.Equal(5.5f + 0.1f * 0.707f, mover.PositionY, 4);

			// A wall east of x = 7: the box stops short of it.
			world.solid = (x, y) => x >= 7;
			// Right edge at 6.85: the first step brings it to 6.95, the next would reach 7.05 past
			// the wall and is refused, leaving x at 6.45.
			mover.SetPosition(6.35f, 5.5f);
			Assert.True(mover.Move(world, 0.1f, 0));
			Assert.False(mover.Move(world, 0.1f, 0));
			Assert.Equal(6.45f, mover.PositionX, 4);

			// A wall west of x = 5: a blocked diagonal keeps its free axis, a straight move stops.
			world.solid = (x, y) => x < 5;
			// Left edge at 5.05: the -0.1 in x would cross 5, so only the y part of the diagonal
			// is applied.
			mover.SetPosition(5.55f, 5.5f);
			Assert.True(mover.Move(world, -0.1f, 0.1f));
			Assert.Equal(5.55f, mover.PositionX, 4);
			Assert.Equal(5.5f + 0.1f * 0.707f, mover.PositionY, 4);
			mover.SetPosition(5.55f, 5.5f);
			Assert.False(mover.Move(world, -0.1f, 0));
			Assert.Equal(5.55f, mover.PositionX, 4);
			// Only its northern part walled: the move turns south at half speed.
			world.solid = (x, y) => x < 5 && y > 5;
			Assert.True(mover.Move(world, -0.1f, 0));
			Assert.Equal(5.55f, mover.PositionX, 4);
			Assert.Equal(5.5f - 0.05f, mover.PositionY, 4);
			// A straight move probes across its whole box: a wall ahead of its east half blocks it,
			// one ahead but west of the box does not.
			world.solid = (x, y) => x >= 5.8f && y >= 6.1f;
			// Moving 0.2 north takes the top edge from 6 to 6.2, past 6.1; the box spans x 5 to 6,
			// so a wall from 5.8 overlaps it and one below 4.8 does not.
			mover.SetPosition(5.5f, 5.5f);
			Assert.True(mover.Move(world, 0, 0.2f));
			Assert.Equal(5.5f, mover.PositionY, 4);
			world.solid = (x, y) => x < 4.8f && y >= 6.1f;
			mover.SetPosition(5.5f, 5.5f);
			Assert.True(mover.Move(world, 0, 0.2f));
			Assert.Equal(5.5f, mover.PositionX, 4);
			Assert.Equal(5.7f, mover.PositionY, 4);

			// Near: within 4 units, collidable, same floor, the nearest first.
			var two = new Thing(world, player, 7.5f, 5.5f);
			var three = new Thing(world, player, 5.5f, 8.5f);
			var far = new Thing(world, player, 8.6f, 8.6f);
			var ghost = new Thing(world, player, 6f, 5.5f) { collidable = false };
			var below = new Thing(world, player, 5.5f, 6f) { Floor = -1 };
			Assert.Same(two, mover.Nearest());
			Assert.Same(three, mover.Nearest(e => e != two));
			Assert.Null(mover.Nearest(e => e == far || e == ghost || e == below));
			// Once two has moved away, the grid must follow its new position and skip it.
			two.SetPosition(30, 30);
			Assert.Same(three, mover.Nearest());
			// A destroyed entity is not found even when it is the only one the filter passes.
			three.Destroy();
			Assert.Null(mover.Nearest(e => e == three));

			// On screen: a view of 320×256 px at 16 px per unit from the camera; a big box spanning
			// many cells is met once.
			var cam = player.Canvas.Camera;
			cam.X = 0;
			cam.Y = 0;
			// Half-size 6 gives a 12-unit box over many grid cells, and it must still appear in
			// seen only once.
			var big = new Thing(world, player, 12f, 10f, 6f);
			// Two units past the view's width in units (targetWidth / 16), so it falls off screen.
			var offscreen = new Thing(world, player, player.Canvas.targetWidth / 16f + 2, 3f);
			var seen = new List<Thing>();
			world.grid.IterateOnCanvas<Thing>(player.Canvas, e => { seen.Add(e); return SpatialIteration.Continue; });
			var all = new[] { mover, two, far, ghost, below, big, offscreen };
			// Compared after sorting both sides by hash: the entities seen must be exactly those
			// VisibleOnScreen reports, each once.
			Assert.Equal(all.Where(e => e.VisibleOnScreen()).OrderBy(e => e.GetHashCode()), seen.OrderBy(e => e.GetHashCode()));
		}

		/// <summary>
		/// The quads of the canvas's last colour pass: left, bottom, width, height, alpha.
		/// </summary>
		static List<float[]> Quads(GraphicCanvas canvas)
		{
			var mesh = Drawn(canvas);
			var quads = new List<float[]>();
			// Four vertices per quad; the alpha is read from uv3 of the quad's first vertex.
			for (int i = 0; i + 3 < mesh.vertices.Length; i += 4)
			{
				var v = mesh.vertices.Skip(i).Take(4).ToArray();
				float x = v.Min(p => p.x), y = v.Min(p => p.y);
				quads.Add(new[] { x, y, v.Max(p => p.x) - x, v.Max(p => p.y) - y, mesh.uv3[i].x });
			}
			return quads;
		}

		[Fact]
		public void ExploredChunksShowOnTheMapAndTheRadarShowsItsDots()
		{
			var player = StartScene(1).FindPlayer(0);
			TestWorld.Seed = 7;
			var world = new TestWorld(player);
			var exploration = new WorldExploration();
			var visited = new ChunkKey(TestWorld.AX, TestWorld.AY, 0);
			exploration.Visit(visited);
			Assert.True(exploration.WasVisited(visited.X, visited.Y, 0));
			Assert.False(exploration.WasVisited(visited.X, visited.Y, -1));
			// The key-and-offset form looks one chunk west of (X + 1, Y), which is the visited
			// chunk.
			Assert.True(exploration.WasVisited(new ChunkKey(visited.X + 1, visited.Y, 0), -1, 0));

			var obj = new GameObject("map");
			obj.transform.SetParent(player.Canvas.transform);
			var map = obj.AddComponent<TestMap>();
			map.world = world;
			map.exploration = exploration;
			Frames(2);

			// The visited chunk at full alpha, its four neighbours at half, nothing else; a stairs
			// icon on any of them adds a quad of the same alpha.
			var around = new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.Select(d => world.GetChunkAt(visited.X + d.Item1, visited.Y + d.Item2, 0)).ToList();
			var shown = world.GetChunkAt(visited);
			var quads = Quads(player.Canvas);
			// A chunk whose stairX is 0 or more draws a stairs icon as one extra quad at that
			// chunk's alpha; no quad may have any other alpha.
			Assert.Equal(1 + (shown.stairX >= 0 ? 1 : 0), quads.Count(q => q[4] == 1f));
			Assert.Equal(4 + around.Count(c => c.stairX >= 0), quads.Count(q => q[4] == 0.5f));
			Assert.Equal(quads.Count, quads.Count(q => q[4] == 1f || q[4] == 0.5f));
			// A floor the world has not built has no size.
			map.currentFloor = 1;
			Assert.Equal((0, 0), (map.GetWidth(), map.GetHeight()));
			map.currentFloor = 0;

			// Radar: a dot per entity on screen with a radar hue on the target's floor; the target's
			// own dot (frame "2", 5 px) blinks with frame "1" (3 px).
			SpriteBank.Instance.LoadAtlas("radartest", "<node name=\"radartest\"><sprite name=\"radar\">"
				+ "<layer name=\"1\"><tile id=\"0\" width=\"3\" height=\"3\"><frame width=\"3\" height=\"3\"/></tile></layer>"
				+ "<layer name=\"2\"><tile id=\"0\" width=\"5\" height=\"5\"><frame width=\"5\" height=\"5\"/></tile></layer></sprite></node>");
			var cam = player.Canvas.Camera;
			var target = new Thing(world, player, cam.X + 10, cam.Y + 8) { hue = Hue.Red };
			var others = new[] {
				new Thing(world, player, cam.X + 12, cam.Y + 8) { hue = Hue.Blue },
				new Thing(world, player, cam.X + 9, cam.Y + 6) { hue = Hue.Green },
				new Thing(world, player, cam.X + 11, cam.Y + 9),
				new Thing(world, player, cam.X + 10, cam.Y + 7) { hue = Hue.Blue, Floor = -1 },
				new Thing(world, player, cam.X - 5, cam.Y + 8) { hue = Hue.Blue },
			};
			// Expected dots: the others with a hue, on the target's floor and visible on screen;
			// the one without a hue, the one on floor -1 and any off screen are left out.
			int dots = others.Count(e => e.hue != Hue.None && e.Floor == target.Floor && e.VisibleOnScreen());
			map.exploration = null;
			map.radar = new RadarRenderer<Ground, Act>(player, world, map, "radar");
			map.target = target;
			var sizes = new List<int>();
			// Every frame must show all the dots plus the target's own; over four frames the
			// 5-pixel frame appears in some and not in others, which shows the blink.
			for (int frame = 0; frame < 4; frame++)
			{
				Frames(1);
				quads = Quads(player.Canvas);
				Assert.Equal(dots + 1, quads.Count(q => q[2] == 3 || q[2] == 5));
				sizes.Add(quads.Count(q => q[2] == 5));
			}
			Assert.Equal(new[] { 0, 1 }, sizes.Distinct().OrderBy(s => s));
		}

		[Fact]
		public void AnInteractionShowsADialogWaitsForAKeyATimeAndAPromptThenStops()
		{
			var player = StartScene(1).FindPlayer(0);
			Frames(1);
			var talk = new TestInteraction(player);
			Assert.False(talk.Active);
			talk.SetDialogFace("hero", "big");
			talk.ShowDialog("Hi");
			// Start sends out the queued text, face and font with the defaults expression normal
			// and icon -1, then waits for a key at index 0.
			talk.Start();
			Assert.Equal(new[] { "text Hi", "face hero", "font big", "expression normal", "icon -1" }, talk.log);
			Assert.Equal(0, talk.Index);
			Assert.True(talk.Waiting);

			Frames(2);
			// Without a key, the update keeps index 0; with Z down, one update runs step 0, which
			// starts the one-second wait and moves to index 1.
			Assert.True(talk.Update());
			Assert.Equal(0, talk.Index);
			UnityEngine.Input.SetKey(KeyCode.Z, true);
			Assert.True(talk.Update());
			UnityEngine.Input.SetKey(KeyCode.Z, false);
			Assert.Equal(1, talk.Index);

			// The timed wait: a second of frames.
			float start = Time.time;
			while (Time.time - start < 1f)
			{
				Assert.True(talk.Update());
				Assert.Equal(1, talk.Index);
				Frames(1);
			}
			talk.log.Clear();
			// After the second has passed, step 1 sends text, expression and icon 3, with no face
			// or font entry.
			talk.Update();
			Assert.Equal(2, talk.Index);
			Assert.Equal(new[] { "text Pick", "expression normal", "icon 3" }, talk.log);

			// The prompt: "no" is the second option, on the Cancel button.
			Frames(1);
			Assert.True(talk.Update());
			Assert.Equal(2, talk.Index);
			// Escape answers the prompt; that update returns false, and the interaction ends
			// inactive and not waiting.
			UnityEngine.Input.SetKey(KeyCode.Escape, true);
			Assert.False(talk.Update());
			UnityEngine.Input.SetKey(KeyCode.Escape, false);
			Assert.False(talk.Active);
			Assert.False(talk.Waiting);
		}

		[Fact]
		public void AnInventoryStacksSwapsSortsAndFeedsTheHotkeyBar()
		{
			// Three slots; the filter further down counts every item other than "", the value
			// given to the constructor.
			var inventory = new Inventory<string>("", 3);
			Assert.Null(inventory.Add("potion", 0));
			inventory.Add("potion", 2);
			// A second potion add stacks into slot 0 and returns that slot: 2 + 3 = 5.
			Assert.Same(inventory.GetSlot(0), inventory.Add("potion", 3));
			Assert.Equal(5, inventory.GetAmmountOf("potion"));
			inventory.Add("key");
			inventory.Add("gem", 7);
			// All three slots hold potion, key and gem, so a new item gets no slot.
			Assert.Null(inventory.Add("x"));
			Assert.Equal(5 + 1 + 7, inventory.GetAmmountOf(item => item != ""));

			var hotkeys = new HotkeyCollection<string>(inventory, 2);
			// The hotkeys start as the first two slot items in order; SetAt(0, "key") moves potion
			// to hotkey 1.
			Assert.Equal(new[] { "potion", "key" }, new[] { hotkeys.GetAt(0), hotkeys.GetAt(1) });
			Assert.True(hotkeys.SetAt(0, "key"));
			Assert.Equal(new[] { "key", "potion" }, new[] { hotkeys.GetAt(0), hotkeys.GetAt(1) });
			Assert.Equal(Lunar.Input.InputButtonKind.SecondaryAction, hotkeys.GetButtonForHotkey(0));

			Assert.Equal("potion", inventory.RemoveItem("potion", 2));
			Assert.Equal(3, inventory.GetAmmountOf("potion"));
			// Asking for 5 when only 3 are left still returns the item and empties its slot, so x
			// now fits.
			Assert.Equal("potion", inventory.RemoveItem("potion", 5));
			Assert.False(inventory.Contains("potion"));
			Assert.NotNull(inventory.Add("x"));

			// x took the freed slot 0; swapping slots 1 and 2 gives x, gem, key.
			inventory.SwapSlots(inventory.GetSlot(1), inventory.GetSlot(2));
			Assert.Equal(new[] { "x", "gem", "key" }, Enumerable.Range(0, 3).Select(i => inventory.GetSlot(i).item));
			// The comparer answers true when x sorts after y ordinally, and the result is
			// ascending.
			inventory.Sort((x, y) => string.CompareOrdinal(x, y) > 0);
			Assert.Equal(new[] { "gem", "key", "x" }.OrderBy(s => s, StringComparer.Ordinal), Enumerable.Range(0, 3).Select(i => inventory.GetSlot(i).item));
			// Many items of one rank: sorting by length alone still puts the short ones first.
			var bag = new Inventory<string>("", 20);
			// Seven items (i = 0, 3, ..., 18) are five characters long and thirteen are two, so
			// the sort must handle many ties.
			for (int i = 0; i < 20; i++)
				bag.Add((i % 3 == 0 ? "long" : "s") + (char)('A' + i));
			bag.Sort((x, y) => x.Length > y.Length);
			var lengths = Enumerable.Range(0, 20).Select(i => bag.GetSlot(i).item.Length).ToList();
			Assert.Equal(lengths.OrderBy(l => l), lengths);

			// The bar: one clone of "slot_0" per hotkey, its count in three digits.
			var player = StartScene(1).FindPlayer(0);
			// A template slot_0 with three layers and key and number children; the renderer fills
			// layer 2 with the item's icon.
			var slot = new GameObject("slot_0");
			slot.transform.SetParent(player.Canvas.transform);
			var sprite = slot.AddComponent<UISprite>();
			for (int i = 0; i < 3; i++)
				sprite.AddLayer();
			foreach (var name in new[] { "key", "number" })
			{
				var child = new GameObject(name);
				child.transform.SetParent(slot.transform);
				if (name == "key")
					child.AddComponent<UISprite>().AddLayer();
				else
					child.AddComponent<UIText>();
			}
			Frames(1);
			hotkeys.SetAt(1, "gem");
			// Names each item's icon layer, marks only gem as stackable and every item as active.
			var bar = new HotkeyRenderer<string>(player, hotkeys, (string item, out string layer, out bool stackable, out bool active) =>
			{
				layer = "icon_" + item;
				stackable = item == "gem";
				active = true;
			});
			var slots = new[] { "slot_0", "slot_1" }.Select(n => player.Canvas.FindWidget<UISprite>(n)).ToList();
			Assert.Equal(player.Input.GetIconForKey(hotkeys.GetButtonForHotkey(1)), slots[1].FindWidget<UISprite>("key").GetLayer(0).Name);
			Assert.Equal("icon_gem", slots[1].GetLayer(2).Name);
			// The stackable gem shows its count in three digits (7 becomes "007"); the key is not
			// stackable, so its number is hidden.
			Assert.Equal(inventory.GetAmmountOf("gem").ToString("000"), slots[1].FindWidget<UIText>("number").Content);
			Assert.False(slots[1].FindWidget<UIText>("number").Hidden);
			Assert.True(slots[0].FindWidget<UIText>("number").Hidden);
			inventory.RemoveItem("gem", 2);
			// The count refreshes only on Update: 7 - 2 = 5, shown as "005".
			bar.Update();
			Assert.Equal(inventory.GetAmmountOf("gem").ToString("000"), slots[1].FindWidget<UIText>("number").Content);
			// Used up, then picked up again into another slot: the bar follows the item.
			inventory.RemoveItem("gem", 99);
			inventory.RemoveItem("x", 1);
			inventory.Add("potion");
			inventory.Add("gem", 4);
			bar.Update();
			Assert.Equal("004", slots[1].FindWidget<UIText>("number").Content);
			Assert.False(slots[1].Disabled);
			// Pressing hotkey 1 marks gem as pressed and leaves key unpressed.
			bar.PressKey(1);
			Assert.True(bar.IsKeyPressed("gem"));
			Assert.False(bar.IsKeyPressed("key"));
		}
	}
}
