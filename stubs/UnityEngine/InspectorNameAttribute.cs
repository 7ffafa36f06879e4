// Stand-in for UnityEngine.InspectorNameAttribute (Unity engine host): the name the inspector shows for a field or enum value.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InspectorNameAttribute : Attribute
    {
        public readonly string displayName;

        public InspectorNameAttribute(string displayName)
        {
            this.displayName = displayName;
        }
    }
}
