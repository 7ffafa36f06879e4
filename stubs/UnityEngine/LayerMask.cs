// Stand-in for UnityEngine.LayerMask (Unity engine host): the names of a new project's layers.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] m_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// The layer's name; "" for an unnamed layer.
        /// </summary>
        public static string LayerToName(int layer) => layer >= 0 && layer < m_names.Length ? m_names[layer] : "";
    }
}
