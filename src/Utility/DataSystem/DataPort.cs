namespace Utility.DataSystem
{
    /// <summary>
    /// The read-only view of a DataCapsule: it always shows the capsule's current value.
    /// </summary>
    public class DataPort<T>
    {
        private readonly DataCapsule<T> m_capsule;

        internal DataPort(DataCapsule<T> capsule)
        {
            m_capsule = capsule;
        }

        public T Value => m_capsule.Value;
    }
}
