namespace Utility.DataStructure.SmartCollection.ExtendedCollection
{
    /// <summary>
    /// A plain smart collection, for subclasses that add their grouped views.
    /// </summary>
    public class SmartCollection<T> : BaseSmartCollection<T>
    {
    }
}
