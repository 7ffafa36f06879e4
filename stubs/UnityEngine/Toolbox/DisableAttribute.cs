// Stand-in for the Editor Toolbox inspector attribute Disable (third-party, editor only): the field
// shown read-only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DisableAttribute : Attribute
    {
    }
}
