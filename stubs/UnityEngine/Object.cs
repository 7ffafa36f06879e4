// Stand-in for UnityEngine.Object (Unity engine host): the base of assets and scene objects, with a
// name; it is true when not null, and Instantiate clones scene objects.
namespace UnityEngine
{
    public class Object
    {
        // Serialized so that an asset written inline in another keeps its name.
        [SerializeField] private string m_Name;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value;
        }

        /// <summary>
        /// A copy of a GameObject (with its components and children) or of a component's GameObject,
        /// whose references inside the copied hierarchy point into the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)SceneCloner.Clone(original);
        }

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null);

        public override string ToString() => name;
    }
}
