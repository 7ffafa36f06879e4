using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Utility
{
    public static class ReflectionEX
    {
        /// <summary>
        /// The types that carry the attribute, own or (with inherit) from a base type, in the
        /// attribute's assembly or, with allAssemblies, in every loaded assembly.
        /// </summary>
        public static IEnumerable<Type> GetTypesWithAttribute<TAttribute>(bool inherit, bool allAssemblies)
            where TAttribute : Attribute
        {
            var assemblies = allAssemblies
                ? AppDomain.CurrentDomain.GetAssemblies()
                : new[] { typeof(TAttribute).Assembly };
            return assemblies.SelectMany(GetLoadableTypes).Where(type => type.IsDefined(typeof(TAttribute), inherit));
        }

        public static bool HasAttribute<TAttribute>(this Type type, bool inherit) where TAttribute : Attribute
        {
            return type.IsDefined(typeof(TAttribute), inherit);
        }

        /// <summary>
        /// The properties of the type and of its base types, private ones included, that carry the
        /// attribute.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPropertiesWithAttribute<TAttribute>(this Type type)
            where TAttribute : Attribute
        {
            // Private properties of base types are found only on the type that declares them.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                       BindingFlags.DeclaredOnly;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var property in t.GetProperties(flags))
                {
                    if (property.IsDefined(typeof(TAttribute), true)) yield return property;
                }
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }
    }
}
