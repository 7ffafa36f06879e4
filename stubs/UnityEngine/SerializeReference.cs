// Stand-in for UnityEngine.SerializeReference (Unity engine host): marks a field kept by reference with its own type.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute
    {
    }
}
