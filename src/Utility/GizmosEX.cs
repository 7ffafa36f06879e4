using UnityEngine;

namespace Utility
{
    public static class GizmosEX
    {
        /// <summary>
        /// Draws the wire box spanning the (min, max) range of each axis in the current gizmo color.
        /// </summary>
        public static void DrawWireCube(Vector2 xRange, Vector2 yRange, Vector2 zRange)
        {
            var min = new Vector3(xRange.x, yRange.x, zRange.x);
            var max = new Vector3(xRange.y, yRange.y, zRange.y);
            Gizmos.DrawWireCube((min + max) / 2, max - min);
        }
    }
}
