/*
 * Runtime setting for one logic property. It exposes the serialized flags and turns the component
 * setting objects into a read-only dictionary of component settings, plus a filtered set of atomic
 * ones. A component keyed "Result" is required at init. The helpers resolve a component key to its
 * setting, test whether it exists, or throw when it is absent.
 */
using Utility.SettingSystem;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public class LogicPropertySetting : LogicFieldSetting<LogicPropertySettingObject>
    {
        public bool Configurable => SettingObject.configurable;

        public string ModelName => SettingObject.modelName;

        public LogicPropertyComponentSetting ResultComponentSetting { get; private set; }

        public ReadOnlyDictionary<string, LogicPropertyComponentSetting> ComponentSettings { get; private set; }

        public ReadOnlyDictionary<string, LogicPropertyComponentSetting> AtomicComponentSettings { get; private set; }

        public int ComponentsCount => ComponentSettings.Count;

        public int AtomicComponentsCount => AtomicComponentSettings.Count;

        protected override void OnInit()
        {
            base.OnInit();
            // ComponentSettings keeps the serialized dictionary keys, while
            // AtomicComponentSettings is keyed by each component setting's own Key.
            ComponentSettings = SettingObject.componentSettingObjects.ToReadOnlyDictionary(p => p.Key, p => p.Value.GetSetting());
            AtomicComponentSettings =
                ComponentSettings.Values.Where(s => s.IsAtomic).ToReadOnlyDictionary(p => p.Key, p => p);
            // The indexer throws if no component is keyed "Result", so init fails for a property
            // without one.
            ResultComponentSetting = ComponentSettings["Result"];
        }

        public LogicPropertyComponentSetting GetComponentSetting(string component)
        {
            // Null returns null, but an empty string is looked up and throws when absent, unlike
            // ContainsComponentSetting, which treats empty as missing.
            if (component == null) return null;
            // Reads the serialized dictionary on each call instead of the cached
            // ComponentSettings.
            if (SettingObject.componentSettingObjects.TryGetValue(component, out var cSettingObject))
                return cSettingObject.GetSetting();
            throw new Exception("[" + Key + "]Undefined component: " + component);
        }

        public bool ContainsComponentSetting(string component)
        {
            if (string.IsNullOrEmpty(component)) return false;
            return SettingObject.componentSettingObjects.ContainsKey(component);
        }

        public void AssertComponentSetting(string component)
        {
            // Null and empty keys both throw here, before the lookup.
            if (string.IsNullOrEmpty(component)) throw new Exception("component key cannot be null");
            if (!ContainsComponentSetting(component))
                throw new Exception("[" + Key + "]does not contains component " + component);
        }
    }
}
