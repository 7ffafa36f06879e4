// Stand-in for UnityEngine.Renderer (Unity engine host): the materials a renderer draws with, no drawing.

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];

        /// <summary>
        /// A copy, as in Unity: edit it and assign it back.
        /// </summary>
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = (Material[])value.Clone();
        }
    }
}
