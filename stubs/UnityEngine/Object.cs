// Stand-in for UnityEngine.Object (Unity engine host): the base of assets and scene objects, with a
// name; a destroyed object compares equal to null, and Instantiate clones scene objects.
namespace UnityEngine
{
    public class Object
    {
        // Serialized so that an asset written inline in another keeps its name.
        [SerializeField] private string m_Name;

        internal bool m_destroyed;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value;
        }

        public static void Destroy(Object obj)
        {
            if (obj) obj.OnDestroyObject();
        }

        internal virtual void OnDestroyObject()
        {
            m_destroyed = true;
        }

        /// <summary>
        /// A copy of a GameObject (with its components and children) or of a component's GameObject,
        /// whose references inside the copied hierarchy point into the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)SceneCloner.Clone(original);
        }

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = a, bAlive = b;
            if (!aAlive || !bAlive) return aAlive == bAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;
    }
}
