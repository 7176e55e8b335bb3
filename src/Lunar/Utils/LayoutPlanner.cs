using System.Collections.Generic;

namespace Lunar.Utils
{
	/// <summary>
	/// A lock-and-key plan over a Wang edge map: one room per cell reached from the entrance through
	/// open edges. Rooms are reached one at a time from a random cell next to the rooms already
	/// reached; a reached room may be locked, and its key is put in an earlier room, so every key
	/// can be found before its lock. The last room reached is the goal.
	/// </summary>
	public class LayoutPlanner
	{
		private static readonly int[] DX = { 0, 1, 0, -1 };
		private static readonly int[] DY = { -1, 0, 1, 0 };

		private Dictionary<LayoutCoord, LayoutRoom> _rooms = new Dictionary<LayoutCoord, LayoutRoom>();
		private int _width;
		private int _height;

		public LayoutRoom entrance;
		public LayoutRoom goal;

		/// <summary>
		/// The entrance is a dead end when the map has one (else any open cell, else cell 0, 0).
		/// After the entrance, one room in four is locked while an earlier room can hold its key.
		/// </summary>
		public LayoutPlanner(WangEdgeMap map, uint seed)
		{
			_width = map.Width;
			_height = map.Height;
			var rand = new RandomGenerator(seed);

			var deadEnds = new List<LayoutCoord>();
			var open = new List<LayoutCoord>();
			for (int y = 0; y < _height; y++)
			{
				for (int x = 0; x < _width; x++)
				{
					var id = map.GetTileAt(x, y).tileID;
					if (DungeonUtils.IsDeadEnd(id)) deadEnds.Add(new LayoutCoord(x, y));
					if (id > 0) open.Add(new LayoutCoord(x, y));
				}
			}
			var start = deadEnds.Count > 0 ? rand.RandomItem(deadEnds, false) : open.Count > 0 ? rand.RandomItem(open, false) : new LayoutCoord(0, 0);

			entrance = new LayoutRoom();
			_rooms[start] = entrance;
			var keyHolders = new List<LayoutRoom>() { entrance };
			var keyCount = 0;
			var frontier = new List<KeyValuePair<LayoutCoord, LayoutRoom>>();
			AddNeighbours(map, start, entrance, frontier);
			goal = entrance;

			while (frontier.Count > 0)
			{
				var next = rand.RandomItem(frontier, true);
				if (_rooms.ContainsKey(next.Key))
				{
					continue;
				}
				var room = new LayoutRoom() { order = _rooms.Count, previous = next.Value };
				if (rand.RandomInt(0, 4) == 0)
				{
					room.locked = new LayoutKey() { order = keyCount++ };
					rand.RandomItem(keyHolders, true).contains = room.locked;
				}
				_rooms[next.Key] = room;
				keyHolders.Add(room);
				goal = room;
				AddNeighbours(map, next.Key, room, frontier);
			}
		}

		private void AddNeighbours(WangEdgeMap map, LayoutCoord coord, LayoutRoom room, List<KeyValuePair<LayoutCoord, LayoutRoom>> frontier)
		{
			var id = map.GetTileAt(coord.X, coord.Y).tileID;
			for (int dir = 0; dir < 4; dir++)
			{
				var x = coord.X + DX[dir];
				var y = coord.Y + DY[dir];
				if (id > 0 && (id & (1 << dir)) != 0 && x >= 0 && y >= 0 && x < _width && y < _height)
				{
					frontier.Add(new KeyValuePair<LayoutCoord, LayoutRoom>(new LayoutCoord(x, y), room));
				}
			}
		}

		/// <summary>
		/// The room at a cell, or null where the plan has none. With wrap, a cell off the plan is
		/// taken from the opposite side.
		/// </summary>
		public LayoutRoom FindRoomAt(LayoutCoord coord, bool wrap = false)
		{
			if (wrap)
			{
				coord = new LayoutCoord(((coord.X % _width) + _width) % _width, ((coord.Y % _height) + _height) % _height);
			}
			LayoutRoom room;
			return _rooms.TryGetValue(coord, out room) ? room : null;
		}
	}
}
