/*
 * Snaps a position to a grid by rounding each axis on its own to the nearest multiple of that
 * axis's interval.
 */
using UnityEngine;

public class LevelGrid : MonoBehaviour
{
    public int columnDrawCount = 64;
    public int rowDrawCount = 64;

    public bool drawGrid = true;

    public float snapIntervalX = 0.5f;
    public float snapIntervalY = 0.5f;
    public float snapIntervalZ = 0.5f;

    public Vector3 SnapToGrid(Transform obj, Vector3 pos)
    {
        Vector3 snappedPos = pos;
        // Example: x = 1.3 with interval 0.5 gives 2.6, which rounds to 3 and returns 1.5.
        // Mathf.Round sends exact halves to the even integer, so 0.75 gives 1.0.
        snappedPos.x = Mathf.Round(snappedPos.x / snapIntervalX) * snapIntervalX;
        snappedPos.y = Mathf.Round(snappedPos.y / snapIntervalY) * snapIntervalY;
        snappedPos.z = Mathf.Round(snappedPos.z / snapIntervalZ) * snapIntervalZ;
        return snappedPos;
    }
}
