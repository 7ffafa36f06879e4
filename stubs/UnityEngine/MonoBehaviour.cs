// Stand-in for UnityEngine.MonoBehaviour (Unity engine host): runs the message methods (Awake,
// OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable) that a script declares.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> m_methods = new Dictionary<(Type, string), MethodInfo>();

        internal bool m_started;
        internal bool m_awoken;

        internal void Awaken()
        {
            m_awoken = true;
            Invoke("Awake");
            if (enabled) Invoke("OnEnable");
        }

        /// <summary>
        /// Calls the message method of this name, public or not, declared on the script or a base.
        /// </summary>
        internal void Invoke(string message)
        {
            var key = (GetType(), message);
            if (!m_methods.TryGetValue(key, out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }

                m_methods[key] = method;
            }

            method?.Invoke(this, null);
        }
    }
}
