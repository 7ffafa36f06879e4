namespace Utility.UpdaterSystem
{
    /// <summary>
    /// A target's clock.
    /// </summary>
    public class TimeData
    {
    }
}
