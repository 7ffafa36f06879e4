// Stand-in for UnityEngine.Animator (Unity engine host): the integer parameters the project reads;
// floats and triggers are not kept, and no states are played, so a test or the host calls the
// StateMachineBehaviour callbacks.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();

        public void SetFloat(string name, float value)
        {
        }

        public void SetInteger(string name, int value) => m_ints[name] = value;

        public int GetInteger(string name) => m_ints.TryGetValue(name, out var value) ? value : 0;

        public void SetTrigger(string name)
        {
        }

        public void ResetTrigger(string name)
        {
        }
    }
}
