using System;
using System.Collections.Generic;
using System.Linq;
using Utility.PoolSystem;
using Utility.SettingSystem;

namespace Utility.GeneralObject
{
    /// <summary>
    /// A pooled object made of components. Each spawn gives it a new Id under which Get finds it
    /// until it is despawned. Its [Component] properties are added as components on the first
    /// spawn, after BeforeInitInternalComponents; the components are kept across spawns and reset
    /// on despawn, as are its [Reset] properties.
    /// </summary>
    public abstract class GeneralObject : PoolItem
    {
        private static readonly Dictionary<Guid, GeneralObject> m_objects = new Dictionary<Guid, GeneralObject>();

        private readonly List<IComponent> m_components = new List<IComponent>();
        private bool m_componentsInitialized;

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public static GeneralObject Get(Guid id)
        {
            return m_objects.TryGetValue(id, out var obj) ? obj : null;
        }

        /// <summary>
        /// The setting of the object's first setting component, or null.
        /// </summary>
        public virtual Setting GetSetting()
        {
            return m_components.OfType<C_SettingLogic>().FirstOrDefault()?.Setting;
        }

        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);
            Id = Guid.NewGuid();
            Name = Name ?? GetType().Name;
            if (!m_componentsInitialized)
            {
                m_componentsInitialized = true;
                InitInternalComponents();
            }

            m_objects[Id] = this;
        }

        /// <summary>
        /// The Id stays readable here, so subclasses can still unregister by it.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            m_objects.Remove(Id);
            foreach (var component in m_components.OfType<BaseComponent>()) component.Reset();
            ResetUtility.Reset(this);
            OnReset();
        }

        /// <summary>
        /// Runs once, before the [Component] properties are read, to create the components that
        /// are not made by property initializers.
        /// </summary>
        protected virtual void BeforeInitInternalComponents()
        {
        }

        private void InitInternalComponents()
        {
            BeforeInitInternalComponents();
            foreach (var property in GetType().GetPropertiesWithAttribute<ComponentAttribute>())
            {
                if (property.GetValue(this) is IComponent component) AddComponent(component, property.Name);
            }
        }

        public void AddComponent(IComponent component, string name = null)
        {
            if (component is BaseComponent baseComponent) baseComponent.Attach(this, name ?? component.GetType().Name);
            m_components.Add(component);
            OnAddComponent(component);
        }

        protected virtual void OnAddComponent(IComponent component)
        {
        }

        protected virtual void OnRemoveComponent(IComponent component)
        {
        }

        /// <summary>
        /// Runs on despawn, after the components are reset.
        /// </summary>
        protected virtual void OnReset()
        {
        }

        public abstract class BaseComponent : IComponent
        {
            public GeneralObject Obj { get; private set; }

            public string Name { get; private set; }

            internal void Attach(GeneralObject obj, string name)
            {
                Obj = obj;
                Name = name;
                OnCreate(obj);
            }

            internal void Reset() => OnReset();

            protected virtual void OnCreate(GeneralObject obj)
            {
            }

            protected virtual void OnReset()
            {
            }
        }
    }
}
