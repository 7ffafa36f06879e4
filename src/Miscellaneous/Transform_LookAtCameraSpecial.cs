/*
 * Picks one camera by name, tag or layer name and makes it the base class target, turning +Y
 * toward it around +Z.
 */
using UnityEngine;

namespace Utility.GameSystem.Miscellaneous
{
    public class Transform_LookAtCameraSpecial : Transform_LookAtTargetAroundAxis
    {
        public enum SearchType
        {
            [InspectorName("匹配名字")] Name,
            [InspectorName("匹配标签")] Tag,
            [InspectorName("匹配层级")] Layer,
        }

        [NewLabel("匹配方式")]
        public SearchType searchType;

        [NewLabel("匹配关键字")]
        public string searchKey = "";

        private Camera m_camera;

        /// <summary>
        /// The target is chosen only once, in Start. A camera enabled or renamed later is not
        /// found. With no match the target stays null and the base LateUpdate skips it.
        /// </summary>
        private void Start()
        {
            Camera[] cameras = Camera.allCameras;
            target = GetTargetCamera(cameras)?.transform;
        }

        /// <summary>
        /// Cameras are checked in the order of Camera.allCameras, and the first match is returned.
        /// </summary>
        private Camera GetTargetCamera(Camera[] cameras)
        {
            foreach (Camera c in cameras)
            {
                switch (searchType)
                {
                    case SearchType.Name:
                        if (c.name == searchKey) return c;
                        break;
                    case SearchType.Tag:
                        if (c.tag == searchKey) return c;
                        break;
                    case SearchType.Layer:
                        // The layer is compared by name, so searchKey must hold the layer's name,
                        // not its number.
                        if (LayerMask.LayerToName(c.gameObject.layer) == searchKey) return c;
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            return null;
        }
    }
}
