// Stand-in for UnityEngine.Input (Unity engine host): a key, axis and wheel state that the host or
// a test sets; keys held with SetKey count as down for the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> m_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> m_down = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> m_axes = new Dictionary<string, float>();

        public static Vector2 mouseScrollDelta { get; set; }

        public static bool GetKey(KeyCode key) => m_held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => m_down.Contains(key);

        public static float GetAxisRaw(string axisName) => m_axes.TryGetValue(axisName, out var value) ? value : 0;

        /// <summary>
        /// Holds or releases a key (not Unity API).
        /// </summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held && m_held.Add(key)) m_down.Add(key);
            if (!held) m_held.Remove(key);
        }

        /// <summary>
        /// Sets an axis such as "Horizontal" or "Vertical" to -1..1 (not Unity API).
        /// </summary>
        public static void SetAxis(string axisName, float value) => m_axes[axisName] = value;

        // Called by Frame.Step after a frame: a key is down only in the frame after it was pressed.
        internal static void EndFrame() => m_down.Clear();
    }
}
