/*
 * Handed to a component's OnCollectComponents so it can register child components into a
 * ComponentCollection, each recorded with its name and the parent component.
 */
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework
{
    public readonly struct OnCollectComponentContext
    {
        private readonly ILogicComponent m_parentComponent;
        private readonly ComponentCollection m_collection;

        public OnCollectComponentContext(ILogicComponent parentComponent, ComponentCollection collection)
        {
            m_parentComponent = parentComponent;
            m_collection = collection;
        }

        public void Add(ILogicComponent component, string componentName)
        {
            // Null children are skipped, so optional members can be passed without a check.
            if (component == null) return;
            var info = new ComponentCollection.ComponentInfo(componentName, m_parentComponent);
            m_collection.Add(component, info);
        }
    }
}
