// Stand-in for the Editor Toolbox inspector attribute ShowIf (third-party, editor only): shows the
// field only while the named member has the value.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string sourceHandle, object valueToMatch)
        {
        }
    }
}
