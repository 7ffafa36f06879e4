namespace Utility.GeneralObject
{
    /// <summary>
    /// A part of a GeneralObject, known by its name.
    /// </summary>
    public interface IComponent
    {
        string Name { get; }
    }
}
