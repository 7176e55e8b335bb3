/*
 * Callback comparing two tile cells by their coordinates, returning a bool.
 */
using Lunar.Multiplayer;
using UE = UnityEngine;

namespace Lunar.Tilemap
{
    public delegate bool TileComparator(int x1, int y1, int x2, int y2);
}
