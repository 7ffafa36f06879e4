using System;
using System.Collections.Generic;

namespace Utility
{
    /// <summary>
    /// Tags a class or field; several attributes add up.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
    public class TagsAttribute : Attribute
    {
        public IEnumerable<string> Tags { get; }

        public TagsAttribute(params string[] tags)
        {
            Tags = tags;
        }
    }
}
