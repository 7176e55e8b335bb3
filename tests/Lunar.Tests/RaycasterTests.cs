using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lunar.Core;
using Lunar.Graphics;
using Lunar.Raycaster;
using Lunar.Sprites;
using Lunar.Utils;
using UnityEngine;
using Xunit;
using RC = Lunar.Raycaster.Raycaster;

namespace Lunar.Tests
{
	public class RaycasterTests : IDisposable
	{
		// Hue digits are Hue - 1: Gray 0, Brown 1, Red 2, Pink 3, Lime 4, Green 5, Cyan 6, Blue 7, Purple 8, Beige 9.
		static string Tile(int id, int w, string hue, char alpha = '1')
		{
			return "<tile id=\"" + id + "\" width=\"" + w + "\" height=\"" + (hue.Length / w) + "\"><frame default=\"true\" width=\"" + w + "\" height=\"" + (hue.Length / w)
				+ "\"><hue>" + hue + "</hue><shade>" + new string('4', hue.Length) + "</shade><alpha>" + new string(alpha, hue.Length) + "</alpha></frame></tile>";
		}

		static string Sprite(string name, params string[] layers)
		{
			var sb = new StringBuilder("<sprite name=\"" + name + "\">");
			for (int i = 0; i < layers.Length; i += 2)
				sb.Append("<layer name=\"" + layers[i] + "\">" + layers[i + 1] + "</layer>");
			return sb.Append("</sprite>").ToString();
		}

		static string Tiles(int count, char alpha = '0', string hue = "0")
		{
			return string.Concat(Enumerable.Range(0, count).Select(i => Tile(i, 1, hue, alpha)));
		}

		static string Atlas()
		{
			var sb = new StringBuilder("<node name=\"rctest\">");
			sb.Append(Sprite("wall", "redbrick", Tile(0, 1, "1"), "conveyor", Tile(0, 1, "4"), "wood", Tile(0, 1, "0"), "bluestone", Tile(0, 2, "23"),
				"colorstone", Tile(0, 1, "5"), "gridblock", Tile(0, 1, "6"), "gridvent", Tile(0, 1, "7"), "eagle", Tile(0, 1, "0"), "metaldoor", Tile(0, 1, "9")));
			sb.Append(Sprite("sky", "right", Tiles(1), "left", Tiles(1), "up", Tiles(1), "down", Tiles(1), "front", Tiles(1), "back", Tiles(1)));
			foreach (var name in new[] { "gun", "light", "barrel", "pillar", "exit", "keycard" })
				sb.Append(Sprite(name, "base", Tiles(1)));
			sb.Append(Sprite("bullet", "base", Tiles(5, '1', "8")));
			sb.Append(Sprite("blast", "base", Tiles(5)));
			foreach (var who in new[] { "male", "female" })
				foreach (var (anim, frames) in new[] { ("idle", 21), ("run", 6), ("shoot", 7), ("death", 16) })
					sb.Append(Sprite(who + "_" + anim, "base", Tiles(frames)));
			return sb.Append("</node>").ToString();
		}

		readonly SpriteBank bank = SpriteBank.Instance;
		readonly GraphicCanvas canvas;
		readonly PlayerInstance player;

		public RaycasterTests()
		{
			HostLoop.Reset();
			canvas = new GameObject("canvas").AddComponent<GraphicCanvas>();
			player = new GameObject("player").AddComponent<PlayerInstance>();
			player.SetCanvas(canvas);
			HostLoop.Frame(0);
			RC.dead = false;
			RC.showMinimap = false;
		}

		/// <summary>
		/// The test atlas goes first, so its coloured walls and clear props are found before the shipped sprites of the same name.
		/// </summary>
		void UseTestAtlas()
		{
			bank.LoadAtlas("rctest", Atlas());
			var others = bank.children.Where(c => c.Key != "rctest").ToList();
			var mine = bank.children["rctest"];
			bank.children.Clear();
			bank.children["rctest"] = mine;
			foreach (var c in others) bank.children.Add(c.Key, c.Value);
		}

		public void Dispose()
		{
			bank.children.Remove("rctest");
		}

		static SpritePixel Pixel(int x, int y)
		{
			return SpriteBank.Instance.objects["target"].FindFrame("target", 0, 0).Data.GetPixelAt(x, y);
		}

		/// <summary>
		/// A 1x1 map (no open edge): the shipped wang frame 0, whose floor is the block from (2, 2) to (7, 7).
		/// </summary>
		RC Room()
		{
			var map = new WangEdgeMap(1, 1, 1, false, false);
			map.Generate();
			return new RC(player, map, new LayoutPlanner(map, 1), 1);
		}

		/// <summary>
		/// The first 6x6 maze whose plan has at least 13 rooms (so floor ids cycle through all their textures) and a locked room
		/// reached from an open one.
		/// </summary>
		static void Dungeon(out WangEdgeMap map, out LayoutPlanner planner, out LayoutRoom locked)
		{
			for (int seed = 1; ; seed++)
			{
				map = new WangEdgeMap(6, 6, seed, false, false);
				map.Generate();
				map.FixConnectivity();
				var plan = planner = new LayoutPlanner(map, (uint)seed);
				var rooms = Cells(map).Select(c => plan.FindRoomAt(c)).ToList();
				locked = rooms.FirstOrDefault(r => r != null && r.locked != null && r.previous.locked == null);
				if (rooms.Count(r => r != null) >= 13 && locked != null)
					return;
			}
		}

		static IEnumerable<LayoutCoord> Cells(WangEdgeMap map)
		{
			for (int y = 0; y < map.Height; y++)
				for (int x = 0; x < map.Width; x++)
					yield return new LayoutCoord(x, y);
		}

		static LayoutCoord CoordOf(WangEdgeMap map, LayoutPlanner planner, LayoutRoom room)
		{
			return Cells(map).First(c => planner.FindRoomAt(c) == room);
		}

		/// <summary>
		/// Pickups found by standing on each open cell of a room's chunk, with the cell they lie in.
		/// </summary>
		List<(RC.Sprite, int, int)> PickupsIn(RC rc, LayoutCoord c)
		{
			var found = new List<(RC.Sprite, int, int)>();
			for (int y = c.Y * 10; y < c.Y * 10 + 10; y++)
				for (int x = c.X * 10; x < c.X * 10 + 10; x++)
				{
					if (rc.worldMap[x, y].wallID != 0)
						continue;
					rc.posX = x + 0.5f;
					rc.posY = y + 0.5f;
					rc.Render(canvas);
					if (RC.pickup != null)
						found.Add((RC.pickup, x, y));
				}
			return found;
		}

		[Fact]
		public void DungeonIsBuiltFromTheWangMapAndPlan()
		{
			Dungeon(out var map, out var planner, out _);
			var rc = new RC(player, map, planner, 5);
			Assert.Equal(60, rc.mapWidth);
			Assert.Equal(60, rc.mapHeight);
			var door = bank.FindSprite("wall").FindFrame("metaldoor");
			for (int y = 0; y < 60; y++)
				for (int x = 0; x < 60; x++)
				{
					var tile = rc.worldMap[x, y];
					var room = planner.FindRoomAt(new LayoutCoord(x / 10, y / 10));
					Assert.Same(room, tile.room);
					Assert.NotNull(tile.floorFrame);
					int u = x % 10, v = y % 10, open = map.GetTileAt(x / 10, y / 10).tileID;
					if (x == 0 || y == 0 || x == 59 || y == 59)
						Assert.Equal(1, tile.wallID);
					else if (room != null && room.locked != null && (u == 0 || v == 0 || u == 9 || v == 9))
					{
						Assert.Equal(RC.DOORID, tile.wallID);
						Assert.Same(door, tile.wallFrame);
					}
					else if (v == 0 && (open & 1) == 0 || u == 9 && (open & 2) == 0 || v == 9 && (open & 4) == 0 || u == 0 && (open & 8) == 0)
						Assert.NotEqual(0, tile.wallID);
				}

			// The player starts on floor, from which floor and doors reach open cells of every chunk.
			var start = rc.worldMap[(int)rc.posX, (int)rc.posY];
			Assert.Same(planner.entrance, start.room);
			Assert.Equal(0, start.wallID);
			var seen = new HashSet<(int, int)> { ((int)rc.posX, (int)rc.posY) };
			var todo = new Stack<(int, int)>(seen);
			while (todo.Count > 0)
			{
				var (x, y) = todo.Pop();
				foreach (var (nx, ny) in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
					if (rc.worldMap[nx, ny].wallID % RC.DOORID == 0 && seen.Add((nx, ny)))
						todo.Push((nx, ny));
			}
			Assert.All(Cells(map), c => Assert.Contains(seen, p => p.Item1 / 10 == c.X && p.Item2 / 10 == c.Y && rc.worldMap[p.Item1, p.Item2].wallID == 0));

			Assert.Contains(PickupsIn(rc, CoordOf(map, planner, planner.goal)), p => p.Item1.key == null);
			var holder = Cells(map).First(c => planner.FindRoomAt(c)?.contains != null);
			Assert.Contains(PickupsIn(rc, holder), p => p.Item1.key == planner.FindRoomAt(holder).contains);
		}

		[Fact]
		public void DecorationsAreSpreadOverRoomlessChunks()
		{
			// Open 10x10 cells not joined to each other: only the entrance cell gets a room. Each chunk rolls 3 to 12
			// decorations, one in ten a light, so the 300-sprite cap is never reached and the last row of chunks gets lights.
			var map = new WangEdgeMap(6, 6, 1, false, false);
			foreach (var c in Cells(map))
				map.SetTileIDAt(c.X, c.Y, 0);
			var rc = new RC(player, map, new LayoutPlanner(map, 1), 3);
			int lights = 0;
			for (int y = 50; y < 60; y++)
				for (int x = 0; x < 60; x++)
					lights += rc.worldMap[x, y].hasLight ? 1 : 0;
			Assert.InRange(lights, 1, 6 * 12);
		}

		[Fact]
		public void FrameShowsWallsFloorCeilingAndUnhiddenSprites()
		{
			UseTestAtlas();
			var rc = Room();
			rc.posX = rc.posY = 5.5f;
			rc.dirX = -1;
			rc.dirY = 0;
			rc.planeX = 0;
			rc.planeY = 0.66f;
			rc.Render(canvas);

			// Column 160 looks straight down -x and meets the wall's face x = 2 at 3.5: 68 rows from row 86, at the middle of the
			// 2-texel bluestone of grey wall pixels (texel 1 is pink).
			int height = (int)(240 / 3.5f), top = (240 - height) / 2;
			for (int y = top + 1; y < top + height; y++)
			{
				Assert.Equal(Hue.Pink, Pixel(160, y).hue);
				Assert.InRange(Pixel(160, y).shade, 3, 4);
			}
			// Row 180 is floor at distance 240 / (360 - 240) = 2 (colorstone, no fog); its mirror row 59 is ceiling (gridblock).
			Assert.Equal(Hue.Green, Pixel(160, 180).hue);
			Assert.Equal(4, Pixel(160, 180).shade);
			Assert.Equal(Hue.Cyan, Pixel(160, 59).hue);

			// A still bullet at depth 2, 1 unit to the side, is drawn at screen x 160 * (1 + (1 / 0.66) / 2); one inside the
			// wall, at depth 5, is hidden.
			rc.SpawnBullet(3.5f, 6.5f, 0, 0, 0, true);
			rc.SpawnBullet(0.5f, 5.5f, 0, 0, 0, true);
			rc.Render(canvas);
			Assert.Equal(Hue.Purple, Pixel((int)(160 * (1 + 1 / 0.66f / 2)), 130).hue);
			for (int y = top + 1; y < top + height; y++)
				Assert.Equal(Hue.Pink, Pixel(160, y).hue);

			// From x = 6.2 the wall is 4.2 away, 57 rows high, and from 2.25 it fills the column: every row of the column is
			// drawn again, ceiling above the wall and floor from the row below it.
			foreach (var x in new[] { 6.2f, 2.25f })
			{
				rc.posX = x;
				rc.Render(canvas);
				height = (int)(240 / (x - 2));
				top = (240 - height) / 2;
				for (int y = 0; y < 240; y++)
					Assert.Equal(y < top ? Hue.Cyan : y < top + height ? Hue.Pink : Hue.Green, Pixel(160, y).hue);
			}
		}

		[Fact]
		public void PlayerMovesTurnsOpensDoorsIsShotAndTakesPickups()
		{
			var rc = Room();
			rc.posX = 2.5f;
			rc.posY = 5.5f;
			rc.dirX = -1;
			rc.dirY = 0;
			rc.Move(0.6f, out var door);
			Assert.Equal(2.5f, rc.posX);
			Assert.Null(door);
			rc.Move(-0.6f, out door);
			Assert.Equal(3.1f, rc.posX, 4);
			// Strafing goes along (dirY, -dirX) = +y, up to the wall at y = 8.
			rc.Strafe(2f);
			Assert.Equal(7.5f, rc.posY, 4);
			rc.Strafe(0.6f);
			Assert.Equal(7.5f, rc.posY, 4);
			rc.Rotate(Mathf.PI / 2);
			Assert.Equal(0f, rc.dirX, 4);
			Assert.Equal(-1f, rc.dirY, 4);
			Assert.Equal(-0.66f, rc.planeX, 4);
			rc.Move(1f, out door);
			Assert.Equal(6.5f, rc.posY, 4);

			// A hostile bullet flying at the player kills; a friendly one passes.
			rc.posX = rc.posY = 5.5f;
			rc.SpawnBullet(2.5f, 5.5f, 1, 0, 8, true);
			for (int i = 0; i < 10; i++)
			{
				HostLoop.Frame(0.05f);
				rc.Render(canvas);
			}
			Assert.False(RC.dead);
			rc.SpawnBullet(2.5f, 5.5f, 1, 0, 8, false);
			for (int i = 0; i < 10 && !RC.dead; i++)
			{
				HostLoop.Frame(0.05f);
				rc.Render(canvas);
			}
			Assert.True(RC.dead);
			HostLoop.Frame(0);

			// The key of a locked room is picked up in its room, then opens the door from the room before.
			Dungeon(out var map, out var planner, out var locked);
			rc = new RC(player, map, planner, 5);
			var keyRoom = Cells(map).First(c => planner.FindRoomAt(c)?.contains == locked.locked);
			var (key, kx, ky) = PickupsIn(rc, keyRoom).First(p => p.Item1.key == locked.locked);
			rc.posX = kx + 0.5f;
			rc.posY = ky + 0.5f;
			key.shouldRemove = true;
			rc.Render(canvas);
			rc.Render(canvas);
			Assert.Null(RC.pickup);

			LayoutCoord to = CoordOf(map, planner, locked), from = CoordOf(map, planner, locked.previous);
			int dx = to.X - from.X, dy = to.Y - from.Y;
			rc.posX = from.X * 10 + (dx > 0 ? 9 : dx < 0 ? 0 : 4) + 0.5f;
			rc.posY = from.Y * 10 + (dy > 0 ? 9 : dy < 0 ? 0 : 4) + 0.5f;
			rc.dirX = dx;
			rc.dirY = dy;
			float x0 = rc.posX, y0 = rc.posY;
			rc.Move(1f, out door);
			Assert.Same(locked, door);
			Assert.Equal((x0, y0), (rc.posX, rc.posY));
			rc.UnlockRoom(door);
			rc.Move(1f, out door);
			Assert.Same(locked, rc.worldMap[(int)rc.posX, (int)rc.posY].room);
			// Unlocking opens the doors only: the walls between the corridors stay.
			Assert.NotEqual(0, rc.worldMap[to.X * 10 + 1, to.Y * 10 + 1].wallID);
		}
	}
}
