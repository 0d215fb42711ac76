/*
 * Snaps a position to its tilemap cell origin plus one unit up: (3.4, 5.7) gives (3, 6) on unit
 * cells.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public static class ExtensionMethods
{
    public static Vector3 GetTileWorldPosition(this Tilemap tilemap, Vector3 tilePickerPosition)
    {
        return tilemap.CellToWorld(tilemap.WorldToCell(tilePickerPosition)) + new Vector3(0f, 1f, 0f);
    }
}
