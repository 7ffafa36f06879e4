/*
 * Builds a flat list of an entity and its nested components, recording each one's short name and
 * parent. Init adds the entity as the root, named Entity. Each Add calls the component's
 * OnCollectComponents with a context that holds the component and this collection. Dotted full
 * names are built lazily from the parent chain and cached.
 */
using System.Collections.Generic;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public class ComponentCollection
    {
        public struct ComponentInfo
        {
            public string name;
            public ILogicComponent parentComponent;
            public string fullName;

            public ComponentInfo(string name, ILogicComponent parentComponent)
            {
                this.name = name;
                this.parentComponent = parentComponent;
                // fullName starts null and is filled in on the first GetFullName call.
                fullName = null;
            }
        }

        public readonly List<ILogicComponent> components = new List<ILogicComponent>();

        private readonly Dictionary<ILogicComponent, ComponentInfo> m_componentDict =
            new Dictionary<ILogicComponent, ComponentInfo>();

        public void Init(ILogicEntity entity)
        {
            Add(entity, new ComponentInfo("Entity", null));
        }

        public void Add(ILogicComponent component, ComponentInfo info)
        {
            // Null and already-seen components are skipped. Because the component is stored before
            // its callback runs, a component reached again through its own children is not
            // collected twice.
            if (component == null || m_componentDict.ContainsKey(component)) return;
            m_componentDict.Add(component, info);
            components.Add(component);
            
            var context = new OnCollectComponentContext(component, this);
            component.OnCollectComponents(context);
        }

        public string GetFullName(ILogicComponent component)
        {
            if (!m_componentDict.TryGetValue(component, out var info)) return null;
            if (info.fullName == null)
            {
                // Example: an entity named Entity with child Weapon, whose child is Sight, gives
                // Entity.Weapon.Sight; each parent's full name is cached along the way.
                info.fullName = info.parentComponent == null
                    ? info.name
                    : GetFullName(info.parentComponent) + "." + info.name;
                // ComponentInfo is a struct, so the changed copy must be written back, or the
                // cached name is lost.
                m_componentDict[component] = info;
            }

            return info.fullName;
        }

        public string GetName(ILogicComponent component)
        {
            if (!m_componentDict.TryGetValue(component, out var info)) return null;
            return info.name;
        }

        /// <summary>
        /// Clears both stores together so the list and the dictionary stay in step.
        /// </summary>
        public void Reset()
        {
            m_componentDict.Clear();
            components.Clear();
        }
    }
}
