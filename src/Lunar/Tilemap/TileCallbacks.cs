/*
 * Tile loader callback returning a bool per cell, and a chunk-change listener.
 */
using Lunar.Sprites;
using Lunar.Utils;

namespace Lunar.Tilemap
{
    public delegate bool TileLoaderDelegate(TileGroup tile, int x, int y);

    public interface ITileStreamerListener
    {
        void OnChunkChange();
    }
}
