/*
 * Dither patterns: none, Bayer 2x2 to 8x8, or cluster 4x4 and 8x8.
 */
namespace Lunar.Utils
{
	public enum DitherMode
    {
		None, 
		Bayer2x2,
		Bayer4x4,
		Bayer8x8,
		Cluster4x4,
		Cluster8x8
	}
}
