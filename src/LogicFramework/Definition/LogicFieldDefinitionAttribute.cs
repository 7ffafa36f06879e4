/*
 * Base attribute for logic fields that holds a display name. It allows one per field, is
 * inherited, and subclasses may reassign ShowName.
 */
using System;

namespace Utility.GameSystem.LogicFramework.Definition
{
    [AttributeUsage(AttributeTargets.Field,
        AllowMultiple = false, Inherited = true)]
    public class LogicFieldDefinitionAttribute : Attribute
    {
        public string ShowName { get; protected set; }

        public LogicFieldDefinitionAttribute(string showName)
        {
            ShowName = showName;
        }
    }
}
