namespace Utility
{
    public static class GuidUtility
    {
        /// <summary>
        /// A reference to the object as it is now, see GuidRef.
        /// </summary>
        public static GuidRef<T> IdRef<T>(this T obj) where T : class, IGuid
        {
            return new GuidRef<T>(obj);
        }
    }
}
