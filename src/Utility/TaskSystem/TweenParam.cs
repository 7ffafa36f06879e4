namespace Utility.TaskSystem
{
    /// <summary>
    /// How a tween runs: over duration seconds; zero or less means at once.
    /// </summary>
    public struct TweenParam
    {
        public float duration;

        public TweenParam(float duration)
        {
            this.duration = duration;
        }
    }
}
