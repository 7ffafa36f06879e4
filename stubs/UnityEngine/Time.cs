// Stand-in for UnityEngine.Time (Unity engine host): set by Frame.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedUnscaledDeltaTime { get; internal set; } = 0.02f;
        public static float time { get; internal set; }
    }
}
