// Stand-in for the Editor Toolbox inspector attribute Title (third-party, editor only): a title
// line above the field.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string label)
        {
        }
    }
}
