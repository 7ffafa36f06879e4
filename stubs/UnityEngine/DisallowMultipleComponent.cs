// Stand-in for UnityEngine.DisallowMultipleComponent (Unity engine host): the editor allows one such component on an object.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
