namespace Utility.UpdaterSystem
{
    /// <summary>
    /// A clock: the time passed in the steps so far.
    /// </summary>
    public class TimeData
    {
        public float Time { get; set; }
    }
}
