// Stand-in for the Editor Toolbox inspector attribute ReorderableList (editor only): a list drawn as a reorderable list.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableListAttribute : Attribute
    {
        public ReorderableListAttribute(ListStyle style)
        {
        }
    }
}
