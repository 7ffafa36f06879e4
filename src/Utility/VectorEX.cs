using System;
using UnityEngine;

namespace Utility
{
    public static class VectorEX
    {
        public static Vector3 SetY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        /// <summary>
        /// (rho, phi, theta): distance, angle from +z, angle around z from +x; to x, y, z.
        /// </summary>
        public static Vector3 SphericalToRectangular(this Vector3 v)
        {
            double rho = v.x, phi = v.y, theta = v.z;
            return new Vector3((float)(rho * Math.Sin(phi) * Math.Cos(theta)), (float)(rho * Math.Sin(phi) * Math.Sin(theta)), (float)(rho * Math.Cos(phi)));
        }

        /// <summary>
        /// (rho, theta): distance and angle from +x; to x, y.
        /// </summary>
        public static Vector2 PolarToRectangular(this Vector2 v)
        {
            return new Vector2((float)(v.x * Math.Cos(v.y)), (float)(v.x * Math.Sin(v.y)));
        }
    }
}
