// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine host): lets a script run in the editor
// outside play mode.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
