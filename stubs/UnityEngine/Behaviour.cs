// Stand-in for UnityEngine.Behaviour (Unity engine host): a component that can be enabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_enabled = true;

        /// <summary>
        /// Turning it off or on runs OnDisable or OnEnable.
        /// </summary>
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                (this as MonoBehaviour)?.Invoke(value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }
}
