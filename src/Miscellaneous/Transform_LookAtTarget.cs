/*
 * In each LateUpdate where target is set, Transform.LookAt turns +Z toward it. LateUpdate runs
 * after Update, where subclasses assign target.
 */
using UnityEngine;

namespace Utility.GameSystem.Miscellaneous
{
    [ExecuteInEditMode]
    public class Transform_LookAtTarget : MonoBehaviour
    {
        private const string Info = "使物体+Z持续指向目标";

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
            transform.LookAt(target);
        }
    }
}
