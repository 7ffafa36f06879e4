/*
 * Class-level attribute that holds a key and a display name for a logic definition, both stored
 * unchanged.
 */
using System;

namespace Utility.GameSystem.LogicFramework.Definition
{
    [AttributeUsage(AttributeTargets.Class)]
    public class LogicDefinitionAttribute : Attribute
    {
        public string Key { get; }
        public string ShowName { get; }

        public LogicDefinitionAttribute(string key, string showName)
        {
            Key = key;
            ShowName = showName;
        }
    }
}
