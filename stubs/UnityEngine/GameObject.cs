// Stand-in for UnityEngine.GameObject (Unity engine host): a scene object holding components and a
// transform; every live one is stepped by Frame.Step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> m_live = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();

        public Transform transform { get; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(typeof(Transform));
            m_live.Add(this);
        }

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }

        /// <summary>
        /// Adds the component and runs its Awake and OnEnable at once.
        /// </summary>
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = Attach(type);
            // On an inactive object Awake waits until it is activated, as in Unity.
            if (activeInHierarchy) (component as MonoBehaviour)?.Awaken();
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();

        /// <summary>
        /// The components of this object and those below it; objects inactive in the hierarchy
        /// only when includeInactive, as in Unity.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.m_components.OfType<T>()).ToArray();
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Turning it on runs Awake (first time) or OnEnable on the behaviours below that become
        /// active; turning it off runs OnDisable. An inactive object is not stepped by Frame.Step.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            // The behaviours that are active in the hierarchy while this one is on change state.
            activeSelf = true;
            var changed = GetComponentsInChildren<MonoBehaviour>();
            activeSelf = value;
            foreach (var behaviour in changed)
            {
                if (value && !behaviour.m_awoken) behaviour.Awaken();
                else if (behaviour.enabled) behaviour.Invoke(value ? "OnEnable" : "OnDisable");
            }
        }
    }
}
