// Stand-in for UnityEngine.Physics (Unity engine host): rays cast against the colliders of the live
// GameObjects.
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>
        /// True when the ray hits a collider; hitInfo holds the nearest hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            var nearest = float.PositiveInfinity;
            foreach (var collider in GameObject.m_live.SelectMany(g => g.GetComponents<Collider>()))
            {
                if (collider.Raycast(origin, direction, out var distance) && distance < nearest) nearest = distance;
            }

            if (float.IsPositiveInfinity(nearest)) return false;
            hitInfo.point = origin + direction * nearest;
            return true;
        }
    }
}
