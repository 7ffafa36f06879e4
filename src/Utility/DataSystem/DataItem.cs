namespace Utility.DataSystem
{
    /// <summary>
    /// A plain data holder that can be cleared back to its initial state for reuse.
    /// </summary>
    public class DataItem : IReset
    {
        public virtual void Reset()
        {
        }
    }
}
