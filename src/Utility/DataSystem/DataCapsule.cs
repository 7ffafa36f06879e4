namespace Utility.DataSystem
{
    /// <summary>
    /// A named value that Reset sets back to the value it was made with. Port is its read-only
    /// view, handed out to those that may read the value but not change it.
    /// </summary>
    public class DataCapsule<T> : DataItem
    {
        private readonly T m_initial;

        public DataCapsule(string name, T initial)
        {
            m_initial = initial;
            Value = initial;
            Port = new DataPort<T>(this);
        }

        public T Value { get; set; }

        public DataPort<T> Port { get; }

        public override void Reset()
        {
            Value = m_initial;
        }

        public static implicit operator T(DataCapsule<T> capsule) => capsule.Value;
    }
}
