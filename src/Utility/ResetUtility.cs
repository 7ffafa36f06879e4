using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Utility
{
    /// <summary>
    /// Resets the [Reset] properties of an object: a value that is IReset resets itself, and any
    /// other settable property goes back to the value a new object of the type starts with.
    /// </summary>
    public static class ResetUtility
    {
        private static readonly Dictionary<Type, PropertyInfo[]> m_properties = new Dictionary<Type, PropertyInfo[]>();
        private static readonly Dictionary<Type, object> m_templates = new Dictionary<Type, object>();

        public static void Reset(object obj)
        {
            var type = obj.GetType();
            foreach (var property in GetProperties(type))
            {
                if (property.GetValue(obj) is IReset value)
                {
                    value.Reset();
                }
                else if (property.SetMethod != null)
                {
                    property.SetValue(obj, property.GetValue(GetTemplate(type)));
                }
            }
        }

        private static PropertyInfo[] GetProperties(Type type)
        {
            if (!m_properties.TryGetValue(type, out var properties))
            {
                m_properties[type] = properties = type.GetPropertiesWithAttribute<ResetAttribute>().ToArray();
            }

            return properties;
        }

        private static object GetTemplate(Type type)
        {
            if (!m_templates.TryGetValue(type, out var template))
            {
                m_templates[type] = template = Activator.CreateInstance(type, true);
            }

            return template;
        }
    }
}
