// Stand-in for the Unity engine's player loop (not Unity API): one call steps one frame.
using System.Linq;

namespace UnityEngine
{
    public static class Frame
    {
        /// <summary>
        /// Sets Time, runs Start once, then Update, LateUpdate and FixedUpdate on the enabled
        /// behaviours of every live GameObject. As in Unity, FixedUpdate does not run while
        /// Time.timeScale is 0.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (var message in new[] { "Start", "Update", "LateUpdate", "FixedUpdate" })
            {
                if (message == "FixedUpdate" && Time.timeScale == 0) continue;
                var behaviours = GameObject.m_live.ToArray().SelectMany(g => g.m_components.OfType<MonoBehaviour>().ToArray());
                foreach (var behaviour in behaviours)
                {
                    if (!behaviour || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
                    if (message == "Start")
                    {
                        if (behaviour.m_started) continue;
                        behaviour.m_started = true;
                    }

                    behaviour.Invoke(message);
                }
            }

            foreach (var source in GameObject.m_live.ToArray().SelectMany(g => g.GetComponents<AudioSource>())) source.Advance(deltaTime);
            Input.EndFrame();
        }

        /// <summary>
        /// Steps the given number of frames of the same length.
        /// </summary>
        public static void Step(float deltaTime, int frames)
        {
            for (var i = 0; i < frames; i++) Step(deltaTime);
        }
    }
}
