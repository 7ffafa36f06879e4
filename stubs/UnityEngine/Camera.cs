// Stand-in for UnityEngine.Camera (Unity engine host): a camera component found through main and
// allCameras; it renders nothing.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera tagged "MainCamera", or null.
        /// </summary>
        public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");

        /// <summary>
        /// The enabled cameras of the live GameObjects.
        /// </summary>
        public static Camera[] allCameras =>
            GameObject.m_live.SelectMany(g => g.GetComponents<Camera>()).Where(c => c.isActiveAndEnabled).ToArray();
    }
}
