/*
 * Every Update sets the inherited target to Camera.main's transform. The base LateUpdate then
 * points +Z at it, in edit mode too.
 */
using UnityEngine;

namespace Utility.GameSystem.Miscellaneous
{
    [ExecuteInEditMode]
    public class Transform_LookAtCamera : Transform_LookAtTarget
    {
        private Camera m_camera;

        private Camera Camera
        {
            get
            {
                if (!m_camera) m_camera = Camera.main;
                if (!m_camera) Debug.LogWarning("Cannot find Camera.main");
                return m_camera;
            }
        }

        private void Update()
        {
            // A missing camera gives a null target, which the base LateUpdate skips. The warning
            // is logged again each frame.
            target = Camera?.transform;
        }
    }
}
