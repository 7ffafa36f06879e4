// Stand-in for the Editor Toolbox inspector attribute Help (third-party, editor only): a help box
// above the field.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HelpAttribute : Attribute
    {
        public HelpAttribute(string text)
        {
        }
    }
}
