using System.Collections.Generic;

namespace Lunar.Utils
{
	/// <summary>
	/// A seeded random sequence (xorshift32): the same seed gives the same draws on every machine.
	/// </summary>
	public class RandomGenerator
	{
		private uint _state;

		public uint Seed { get; }

		public RandomGenerator(uint seed)
		{
			Seed = seed;
			_state = seed * 2654435761u ^ 0x9E3779B9u;
			if (_state == 0) _state = 1;
		}

		private uint Next()
		{
			_state ^= _state << 13;
			_state ^= _state >> 17;
			_state ^= _state << 5;
			return _state;
		}

		/// <summary>
		/// A number from min up to max, maximum exclusive (min when the range is empty).
		/// </summary>
		public int RandomInt(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}

		/// <summary>
		/// A random item of the list (default when empty); remove takes it out of the list.
		/// </summary>
		public T RandomItem<T>(List<T> list, bool remove)
		{
			if (list.Count == 0) return default(T);
			int index = RandomInt(0, list.Count);
			T item = list[index];
			if (remove) list.RemoveAt(index);
			return item;
		}
	}
}
