// Stand-in for UnityEngine.Component (Unity engine host): a part of a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal override void OnDestroyObject()
        {
            if (this is MonoBehaviour behaviour)
            {
                if (behaviour.enabled) behaviour.Invoke("OnDisable");
                behaviour.Invoke("OnDestroy");
            }

            gameObject.m_components.Remove(this);
            base.OnDestroyObject();
        }
    }
}
