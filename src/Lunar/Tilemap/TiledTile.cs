/*
 * One tile entry: a byte ID plus horizontal, vertical and diagonal flips.
 */
namespace Lunar.Tilemap
{
    public struct TiledTile
    {
        public byte tileID;
        public bool flipHorizontal;
        public bool flipVertical;
        public bool flipDiagonal;
    }
}
