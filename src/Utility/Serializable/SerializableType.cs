using System;
using UnityEngine;

namespace Utility.Serializable
{
    /// <summary>
    /// A type kept by its assembly-qualified name, so that it can be serialized.
    /// </summary>
    [Serializable]
    public class SerializableType
    {
        [SerializeField] private string typeName;

        /// <summary>
        /// The type, or null when the name is empty or no longer found.
        /// </summary>
        public Type Value => string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName);

        public static implicit operator SerializableType(Type type)
        {
            return new SerializableType { typeName = type?.AssemblyQualifiedName };
        }
    }
}
