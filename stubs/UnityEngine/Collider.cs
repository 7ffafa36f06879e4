// Stand-in for UnityEngine.Collider (Unity engine host): a shape that Physics.Raycast hits.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        /// <summary>
        /// True when the ray meets the shape ahead of its origin, at origin + direction * distance
        /// for the nearest such distance (not Unity API).
        /// </summary>
        internal abstract bool Raycast(Vector3 origin, Vector3 direction, out float distance);
    }
}
