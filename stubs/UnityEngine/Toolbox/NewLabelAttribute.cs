// Stand-in for the Editor Toolbox inspector attribute NewLabel (third-party, editor only): the
// field shown under another label.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class NewLabelAttribute : Attribute
    {
        public NewLabelAttribute(string newLabel)
        {
        }
    }
}
