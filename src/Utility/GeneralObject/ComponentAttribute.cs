using System;

namespace Utility.GeneralObject
{
    /// <summary>
    /// Marks a property of a GeneralObject whose value is one of its components; it is added
    /// under the property's name when the object is first spawned.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComponentAttribute : Attribute
    {
    }
}
