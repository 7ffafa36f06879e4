namespace Utility.DataStruct
{
    /// <summary>
    /// Data looked up by name; a null or missing name gives false.
    /// </summary>
    public interface IDataTable
    {
        bool TryGetValue(string key, out Data value);
    }
}
