using System;
using System.IO;
using System.IO.Compression;

namespace Lunar.Utils
{
	/// <summary>
	/// Varints, Base64 and deflate for stored and loaded data.
	/// </summary>
	public static class DataUtility
	{
		/// <summary>
		/// 7 bits per byte, lowest first; the high bit marks that more bytes follow.
		/// </summary>
		public static void WriteVarInt(BinaryWriter writer, ulong value)
		{
			while (value >= 0x80)
			{
				writer.Write((byte)(value | 0x80));
				value >>= 7;
			}
			writer.Write((byte)value);
		}

		public static ulong ReadVarInt(BinaryReader reader)
		{
			ulong result = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = reader.ReadByte();
				result |= (ulong)(b & 0x7F) << shift;
				if ((b & 0x80) == 0) return result;
			}
		}

		/// <summary>
		/// Decodes Base64 text; Convert skips white space and line breaks.
		/// </summary>
		public static byte[] Base64Decode(string text)
		{
			return Convert.FromBase64String(text);
		}

		/// <summary>
		/// Raw deflate, read back by Decompress(data, false).
		/// </summary>
		public static byte[] Compress(byte[] data)
		{
			using (var output = new MemoryStream())
			{
				using (var deflate = new DeflateStream(output, CompressionLevel.Optimal))
					deflate.Write(data, 0, data.Length);
				return output.ToArray();
			}
		}

		/// <summary>
		/// zlib: a zlib stream (header and checksum, as Tiled writes); otherwise raw deflate.
		/// </summary>
		public static byte[] Decompress(byte[] data, bool zlib)
		{
			using (var input = new MemoryStream(data))
			using (Stream inflate = zlib ? new ZLibStream(input, CompressionMode.Decompress) : new DeflateStream(input, CompressionMode.Decompress))
			using (var output = new MemoryStream())
			{
				inflate.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
