// Stand-in for UnityEngine.Animator (Unity engine host): the parameter table only; no states are
// played, so a test or the host calls the StateMachineBehaviour callbacks.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
        private readonly HashSet<string> m_triggers = new HashSet<string>();

        public void SetFloat(string name, float value) => m_floats[name] = value;

        public float GetFloat(string name) => m_floats.TryGetValue(name, out var value) ? value : 0;

        public void SetInteger(string name, int value) => m_ints[name] = value;

        public int GetInteger(string name) => m_ints.TryGetValue(name, out var value) ? value : 0;

        public void SetTrigger(string name) => m_triggers.Add(name);

        public void ResetTrigger(string name) => m_triggers.Remove(name);

        /// <summary>
        /// For a trigger: whether it is set and not yet reset.
        /// </summary>
        public bool GetBool(string name) => m_triggers.Contains(name);
    }
}
