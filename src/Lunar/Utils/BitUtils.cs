/*
 * Reads and writes single bits of byte and ushort flag fields.
 */
namespace Lunar.Utils
{
	/// <summary>
	/// Single bits of flag fields, numbered from 0.
	/// </summary>
	public static class BitUtils
	{
		public static bool GetBit(byte value, int bit) => (value & (1 << bit)) != 0;
		public static bool GetBit(ushort value, int bit) => (value & (1 << bit)) != 0;

		public static void SetBit(ref byte value, int bit, bool set)
		{
			// Setting ORs in the mask 1 << bit and clearing ANDs with its complement, so clearing
			// bit 2 of 0b0111 gives 0b0011.
			value = (byte)(set ? value | (1 << bit) : value & ~(1 << bit));
		}

		public static void SetBit(ref ushort value, int bit, bool set)
		{
			value = (ushort)(set ? value | (1 << bit) : value & ~(1 << bit));
		}
	}
}
