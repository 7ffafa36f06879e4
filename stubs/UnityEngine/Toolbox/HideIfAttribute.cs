// Stand-in for the Editor Toolbox inspector attribute HideIf (third-party, editor only): hides the
// field while the named member has the value.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string sourceHandle, object valueToMatch)
        {
        }
    }
}
