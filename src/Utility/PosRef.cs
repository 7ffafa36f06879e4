using UnityEngine;

namespace Utility
{
    /// <summary>
    /// A target point: a fixed position, or a transform whose position Update takes again.
    /// </summary>
    public struct PosRef
    {
        public Vector3 Pos { get; }
        public Transform Transform { get; }

        public PosRef(Vector3 pos)
        {
            Pos = pos;
            Transform = null;
        }

        public PosRef(Transform transform)
        {
            Pos = transform.position;
            Transform = transform;
        }

        /// <summary>
        /// A copy at the transform's current position; a fixed point, or one whose transform is
        /// gone, keeps its last position.
        /// </summary>
        public PosRef Update()
        {
            return Transform ? new PosRef(Transform) : this;
        }
    }
}
