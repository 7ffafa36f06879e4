using System;
using System.Collections.Generic;

namespace Utility.Events
{
    /// <summary>
    /// A list of listeners called in the order they were added.
    /// </summary>
    public class EventX
    {
        private readonly List<Action> m_listeners = new List<Action>();

        public void Add(Action listener) => m_listeners.Add(listener);

        public void Clear() => m_listeners.Clear();

        public void Invoke()
        {
            // A copy, so listeners may add or remove listeners while being called.
            foreach (var listener in m_listeners.ToArray()) listener();
        }
    }
}
