using System;

namespace Utility
{
    /// <summary>
    /// A reference that holds an object together with the Id it had when taken: Obj gives null once
    /// the object's Id has changed (a pooled object reused or released) or the object is destroyed.
    /// </summary>
    public readonly struct GuidRef<T> where T : class, IGuid
    {
        private readonly T m_obj;
        private readonly Guid m_id;

        public GuidRef(T obj)
        {
            m_obj = obj;
            m_id = obj?.Id ?? default;
        }

        public T Obj
        {
            get
            {
                if (m_obj == null || m_id == default || m_obj.Id != m_id) return null;
                if (m_obj is UnityEngine.Object unityObj && !unityObj) return null;
                return m_obj;
            }
        }
    }
}
