using UnityEngine;

namespace Utility
{
    public static class UnityEX
    {
        /// <summary>
        /// The GameObject's component of this type, added when it has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component ? component : gameObject.AddComponent<T>();
        }
    }
}
