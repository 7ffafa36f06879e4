/*
 * Reflection checks of how two types relate.
 */
using System;

namespace Utility
{
    public static class TypeEX
    {
        public static bool HasInterface<TInterface>(this Type type)
        {
            // True only when TInterface is an interface that type is or implements; a class
            // TInterface gives false even for its subclasses.
            return typeof(TInterface).IsAssignableFrom(type) && typeof(TInterface).IsInterface;
        }

        public static bool IsOrSubclassOf(this Type type, Type other)
        {
            // IsSubclassOf is false for the type itself, hence the equality check.
            return type == other || type.IsSubclassOf(other);
        }
    }
}
