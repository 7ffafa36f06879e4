// Stand-in for the Editor Toolbox inspector attribute Hide (third-party, editor only): the field
// not shown.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideAttribute : Attribute
    {
    }
}
