/*
 * Block kinds for compression: uncompressed, static or dynamic.
 */
namespace Lunar.Utils.Compression
{
	internal enum BlockType
	{
		Uncompressed,
		Static,
		Dynamic
	}
}
