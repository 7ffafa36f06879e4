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
