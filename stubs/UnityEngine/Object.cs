// Stand-in for UnityEngine.Object (Unity engine host): the base of assets and scene objects, with a name.
namespace UnityEngine
{
    public class Object
    {
        // Serialized so that an asset written inline in another keeps its name.
        [SerializeField] private string m_Name;

        public string name
        {
            get => m_Name;
            set => m_Name = value;
        }
    }
}
