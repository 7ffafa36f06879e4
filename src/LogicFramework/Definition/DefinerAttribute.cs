/*
 * Declares class attributes: one naming a definer type, which may be applied several times to a
 * class, and two single-use markers deriving from LogicFieldEnumAttribute for action and event
 * enums.
 */
using System;

namespace Utility.GameSystem.LogicFramework.Definition
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CustomDefinerAttribute : Attribute
    {
        public Type DefinerType { get; }

        public CustomDefinerAttribute(Type definerType)
        {
            DefinerType = definerType;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActionEnumAttribute : LogicFieldEnumAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EventEnumAttribute : LogicFieldEnumAttribute
    {
    }
}
