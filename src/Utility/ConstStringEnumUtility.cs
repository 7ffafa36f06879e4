using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Reads classes of string constants used as enums.
    /// </summary>
    public static class ConstStringEnumUtility
    {
        private static readonly Dictionary<Type, Dictionary<string, string>> m_showNames =
            new Dictionary<Type, Dictionary<string, string>>();

        /// <summary>
        /// The [InspectorName] of the constant whose value is the given one; the value itself when
        /// no constant has it or the constant has no name.
        /// </summary>
        public static string GetItemShowname(Type constClass, string value)
        {
            if (!m_showNames.TryGetValue(constClass, out var showNames))
            {
                showNames = new Dictionary<string, string>();
                foreach (var field in constClass.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var inspectorName = field.GetCustomAttribute<InspectorNameAttribute>();
                    if (field.IsLiteral && field.FieldType == typeof(string) && inspectorName != null)
                        showNames[(string)field.GetRawConstantValue()] = inspectorName.displayName;
                }

                m_showNames[constClass] = showNames;
            }

            return value != null && showNames.TryGetValue(value, out var showName) ? showName : value;
        }
    }
}
