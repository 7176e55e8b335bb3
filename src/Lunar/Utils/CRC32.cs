using System.Text;

namespace Lunar.Utils
{
	/// <summary>
	/// The IEEE CRC-32 (reflected polynomial 0xEDB88320) of a string's UTF-8 bytes.
	/// </summary>
	public static class CRC32
	{
		private static readonly uint[] _table = CreateTable();

		private static uint[] CreateTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		public static uint GetCRC32(string text)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(text))
				crc = _table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
