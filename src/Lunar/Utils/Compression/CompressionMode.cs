/*
 * Whether a stream compresses or decompresses data.
 */
namespace Lunar.Utils.Compression
{
	public enum CompressionMode
	{
		Decompress,
		Compress
	}
}
