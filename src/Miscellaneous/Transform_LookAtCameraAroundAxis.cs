/*
 * Every Update sets the inherited target to Camera.main. The base class then turns +Y toward the
 * camera around the fixed +Z axis, in edit mode too.
 */
using UnityEngine;

namespace Utility.GameSystem.Miscellaneous
{
    [ExecuteInEditMode]
    public class Transform_LookAtCameraAroundAxis : Transform_LookAtTargetAroundAxis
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
            target = Camera?.transform;
        }
    }
}
