// Stand-in for UnityEngine.BoxCollider (Unity engine host): a box of a size, centred on its
// transform.
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            // The ray in the box's own space, where the box is axis-aligned; distances stay the same
            // multiples of direction.
            var inverse = Quaternion.Inverse(transform.rotation);
            var scale = transform.lossyScale;
            var o = Divide(inverse * (origin - transform.position), scale);
            var d = Divide(inverse * direction, scale);
            float near = 0, far = float.PositiveInfinity;
            distance = 0;
            for (var axis = 0; axis < 3; axis++)
            {
                float oa = Get(o, axis), da = Get(d, axis), half = Get(size, axis) / 2;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (Math.Abs(oa) > half) return false;
                    continue;
                }

                float t1 = (-half - oa) / da, t2 = (half - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }

            // As in Unity, a ray that starts inside the box does not hit it.
            distance = near;
            return near > 0;
        }

        private static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }
}
