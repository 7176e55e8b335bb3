/*
 * Wang tiling types: edge and corner directions, tile and edge records.
 */
namespace Lunar.Utils
{
    /// <summary>
    /// Clockwise from North 0; (d + 2) % 4 is the opposite edge, East 1 to West 3.
    /// </summary>
    public enum WangEdgeDirection
    {
        North = 0,
        East = 1,
        South = 2,
        West = 3
    }

    public enum WangCornerDirection
    {
        Northeast, Southeast, Southwest, Northwest
    }

    public struct WangTile
    {
        public int tileID;
        public int variationID;
        public WangArea areaID;
    }

    public struct WangEdgeTile
    {
        public int x1, y1;
        public int x2, y2;
        public WangEdgeDirection exit;
    }
}
