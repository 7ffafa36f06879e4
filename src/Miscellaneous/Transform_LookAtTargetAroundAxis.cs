/*
 * In each LateUpdate, turns the object around its own +Z axis so that +Y points as closely as
 * possible at target.
 */
using UnityEngine;

namespace Utility.GameSystem.Miscellaneous
{
    [ExecuteInEditMode]
    public class Transform_LookAtTargetAroundAxis : MonoBehaviour
    {
        private const string Info = "在保持+Z朝向不变的前提下，使物体+Y持续指向目标";

        [Help(Info)]
        [NewLabel("目标")]
        public Transform target;

        private void LateUpdate()
        {
            if (target)
            {
                Apply(target);
            }
        }

        private void Apply(Transform target)
        {
            Transform t = transform;
            Vector3 lookAtVector = target.position - t.position;
            // Drops the part of the offset that lies along forward, which leaves the direction
            // perpendicular to +Z. Example: forward (0,0,1) and an offset of (1,0,5) project to
            // (0,0,5), so up becomes (1,0,0). +Z stays put while +Y swings toward +X.
            Vector3 axisVector = Vector3.Project(lookAtVector, t.forward);
            Vector3 upVector = lookAtVector - axisVector;
            Quaternion quaternion = t.rotation;
            quaternion.SetLookRotation(t.forward, upVector);
            t.rotation = quaternion;
        }
    }
}
