/*
 * Fills the grid row by row with tile IDs. Each cell's ID is drawn at random from the candidates
 * that WangCornerUtils.GetPossibleMatches returns for the IDs of its eight neighbors. Neighbors
 * outside the grid report ID -1, so edge cells are handled by the same code as inner cells.
 */
namespace Lunar.Utils {

using System;
using System.Collections.Generic;
using UnityEngine;

public class WangCornerMap : WangMap {

    public WangCornerMap (int width, int height, int seed = 0) : base (width, height, seed)
    {
        
    }

    /// <summary>
    /// Coordinates outside the grid return a new tile instead of throwing, so neighbors can be
    /// probed without bounds checks.
    /// </summary>
    public override WangTile GetTileAt(int x, int y) {
        // out of bounds
        if (x < 0 || y < 0 || x >= _width || y >= _height) {
			return new WangTile() {
                tileID = -1,
                areaID = null
            };
        }
		return tiles[GetTileOffset (x, y)];
    }

    public void Generate()
    {
        // Row-major order means that when a cell is placed, the cells above and to its left have
        // already been visited, while the cells to its right and below still hold their earlier
        // values.
        for (int y = 0; y < _height; y++) {
            for (int x = 0; x < _width; x++) {
                TryPlacingRandomTile(x, y);
            }
        }
    }

    protected void TryPlacingRandomTile(int i, int j)
    {
        int tileLeft = GetTileAt(i - 1, j).tileID;
        int tileRight = GetTileAt(i + 1, j).tileID;
        int tileTop = GetTileAt(i, j - 1).tileID;
        int tileBottom = GetTileAt(i, j + 1).tileID;

        int tileTopLeft = GetTileAt(i - 1, j - 1).tileID;
        int tileTopRight = GetTileAt(i + 1, j - 1).tileID;
        int tileBottomLeft = GetTileAt(i - 1, j + 1).tileID;
        int tileBottomRight = GetTileAt(i + 1, j + 1).tileID;

        List<int> possibleMatches = WangCornerUtils.GetPossibleMatches(tileLeft, tileRight, tileTop, tileBottom, tileTopLeft, tileTopRight, tileBottomLeft, tileBottomRight);

        // With no candidates, the cell keeps its current value.
        if (possibleMatches.Count > 0) {
            // The value taken from the list is a tile ID, not a position.
            int index = possibleMatches[rnd.Next(possibleMatches.Count)];
            SetTileIDAt(i, j, index);
        }
    }
}

}
