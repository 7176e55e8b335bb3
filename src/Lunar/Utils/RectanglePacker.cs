using System.Collections.Generic;
using System.Linq;

namespace Lunar.Utils
{
	/// <summary>
	/// Packs rectangles into an area with a skyline, tallest first, each at the lowest and then
	/// leftmost place where it fits.
	/// </summary>
	public class RectanglePacker<T>
	{
		private class Rect
		{
			public int width, height, x, y;
			public bool placed;
			public T item;
		}

		private struct Segment
		{
			public int x, y, width;
		}

		private readonly List<Rect> _rects = new List<Rect>();

		public void ClearRects()
		{
			_rects.Clear();
		}

		public void AddRect(int width, int height, T item)
		{
			_rects.Add(new Rect { width = width, height = height, item = item });
		}

		/// <summary>
		/// Places the rectangles inside (x, y, width, height) without overlap and returns how many
		/// did not fit (0 = all placed).
		/// </summary>
		public int Pack(int x, int y, int width, int height)
		{
			var skyline = new List<Segment> { new Segment { x = x, y = y, width = width } };
			int failed = 0;
			foreach (var rect in _rects.OrderByDescending(r => r.height))
			{
				rect.placed = false;
				int best = -1, bestY = int.MaxValue;
				for (int i = 0; i < skyline.Count; i++)
				{
					int top = FitAt(skyline, i, rect.width, x + width);
					if (top >= 0 && top < bestY && top + rect.height <= y + height)
					{
						best = i;
						bestY = top;
					}
				}
				if (best < 0)
				{
					failed++;
					continue;
				}
				rect.x = skyline[best].x;
				rect.y = bestY;
				rect.placed = true;
				Raise(skyline, best, rect.x, rect.y + rect.height, rect.width);
			}
			return failed;
		}

		/// <summary>
		/// The height at which a rectangle of that width rests when its left edge is at segment i,
		/// or -1 when it runs past the right edge.
		/// </summary>
		private static int FitAt(List<Segment> skyline, int i, int width, int right)
		{
			int left = skyline[i].x;
			if (left + width > right) return -1;
			int top = skyline[i].y;
			for (int j = i; j < skyline.Count && skyline[j].x < left + width; j++)
				if (skyline[j].y > top) top = skyline[j].y;
			return top;
		}

		private static void Raise(List<Segment> skyline, int i, int x, int y, int width)
		{
			int end = x + width;
			// Drop or cut the segments the new one covers.
			while (i < skyline.Count && skyline[i].x < end)
			{
				var s = skyline[i];
				if (s.x + s.width <= end)
				{
					skyline.RemoveAt(i);
					continue;
				}
				skyline[i] = new Segment { x = end, y = s.y, width = s.x + s.width - end };
				break;
			}
			skyline.Insert(i, new Segment { x = x, y = y, width = width });
		}

		/// <summary>
		/// Where the last Pack placed the item's rectangle; false when it was not placed.
		/// </summary>
		public bool GetRect(T item, out int x, out int y)
		{
			foreach (var rect in _rects)
				if (rect.placed && EqualityComparer<T>.Default.Equals(rect.item, item))
				{
					x = rect.x;
					y = rect.y;
					return true;
				}
			x = y = 0;
			return false;
		}
	}
}
