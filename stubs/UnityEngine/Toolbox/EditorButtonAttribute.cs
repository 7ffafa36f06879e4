// Stand-in for the Editor Toolbox inspector attribute EditorButton (third-party, editor only): a
// button under the field that calls the named method.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EditorButtonAttribute : Attribute
    {
        public EditorButtonAttribute(string methodName, string extraLabel, ButtonActivityType activityType)
        {
        }
    }
}
