// Stand-in for UnityEngine.Collider (Unity engine host): a shape that Physics.Raycast hits.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        /// <summary>
        /// True when the ray origin + direction * distance meets the shape at some distance of 0 or
        /// more, the nearest one (not Unity API).
        /// </summary>
        internal abstract bool Raycast(Vector3 origin, Vector3 direction, out float distance);
    }
}
