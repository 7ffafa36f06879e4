// Stand-in for UnityEngine.Serialization.FormerlySerializedAsAttribute (Unity engine host): a field's
// old serialized name; here it gives the namespace that the performer settings import.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
