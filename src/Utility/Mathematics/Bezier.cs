/*
 * Each function evaluates the Bernstein form directly, so a t outside 0 to 1 extrapolates along
 * the same polynomial instead of being clamped.
 */
using UnityEngine;

namespace Utility.Mathematics
{
    /// <summary>
    /// Points and tangents (derivatives by t) of quadratic and cubic Bezier curves, t from 0 to 1.
    /// </summary>
    public static class Bezier
    {
        public static Vector3 Bezier2(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            var u = 1 - t;
            // The weights u², 2ut and t² sum to 1; at t = 0.5 the point is p0/4 + p1/2 + p2/4.
            return u * u * p0 + 2 * u * t * p1 + t * t * p2;
        }

        public static Vector3 Bezier2Tangent(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            // At t = 0 this is 2(p1 - p0), so the curve leaves p0 heading toward p1.
            return 2 * ((1 - t) * (p1 - p0) + t * (p2 - p1));
        }

        public static Vector3 Bezier3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            var u = 1 - t;
            return u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
        }

        public static Vector3 Bezier3Tangent(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            var u = 1 - t;
            // At t = 1 only 3(p3 - p2) remains, the direction in which the curve arrives at p3.
            return 3 * u * u * (p1 - p0) + 6 * u * t * (p2 - p1) + 3 * t * t * (p3 - p2);
        }
    }
}
