/*
 * Converts world positions to integer grid cells and turns cells back into world points half a
 * cell in from the cell's corner.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Grid
{
    public static class Layout
    {
        public static float CellSizeX = 1f;
        public static float CellSizeY = 1f;
        public static Vector2Int ConvertToGrid(Vector3 position)
        {
            // Flooring rounds toward negative infinity, so x = -0.5 with cell size 1 lands in cell
            // -1, not 0.
            return new Vector2Int(Mathf.FloorToInt(position.x / CellSizeX), Mathf.FloorToInt(position.y / CellSizeY));
        }
        
        public static Vector3 ConvertToWorld(Vector2Int gridPosition)
        {
            return new Vector3(gridPosition.x + CellSizeX / 2, gridPosition.y + CellSizeY / 2, 0);
        }
    }
}
