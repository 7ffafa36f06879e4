using System;

namespace Utility
{
    /// <summary>
    /// Marks a property that ResetUtility.Reset sets back when its object is reset.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ResetAttribute : Attribute
    {
    }
}
