// Stand-in for UnityEngine.RaycastHit (Unity engine host): where a ray hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }
}
