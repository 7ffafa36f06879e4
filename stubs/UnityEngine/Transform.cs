// Stand-in for UnityEngine.Transform (Unity engine host): position, rotation and scale in a
// parent/child hierarchy, kept as local values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value);
        }

        /// <summary>
        /// Moves under the new parent, keeping the world position and rotation.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            m_parent?.m_children.Remove(this);
            m_parent = newParent;
            newParent?.m_children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        /// <summary>
        /// Scales multiply axis by axis and ignore the rotation between levels, and position uses
        /// the same product; Unity composes full matrices, so results differ once a rotated
        /// ancestor has a non-uniform scale.
        /// </summary>
        public Vector3 lossyScale => m_parent == null ? localScale : Scale(m_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * Scale(m_parent.lossyScale, localPosition);
            set => localPosition = m_parent == null
                ? value
                : Scale(Inverse(m_parent.lossyScale), Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position));
        }

        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in m_children)
            {
                foreach (var t in child.SelfAndDescendants()) yield return t;
            }
        }

        /// <summary>
        /// Walks a snapshot of the children, so reparenting them inside the loop still reaches each
        /// one; Unity's enumerator reads live child indices and can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        private static Vector3 Inverse(Vector3 a) => new Vector3(1 / a.x, 1 / a.y, 1 / a.z);
    }
}
