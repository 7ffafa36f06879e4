/*
 * Defines one property field and owns its components, keyed by component name. Construction passes
 * the object and modelParam to the property model found by modelName, through SetupProperty. One
 * AddComponentSettingObject overload adds atomic components, which carry a data combiner and a
 * base value. The other adds container components, which carry a component combiner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework;
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    public class LogicPropertySettingObject : LogicFieldSettingObject<LogicPropertySetting>
	{
		//
		// Summary:
		//     是否可通过单独配置
		public bool configurable;
		//
		// Summary:
		//     属性模型名称
		public string modelName;
		//
		// Summary:
		//     属性分量设定数据对象字典
		public Dictionary<string, LogicPropertyComponentSettingObject> componentSettingObjects = new Dictionary<string, LogicPropertyComponentSettingObject>();

		public LogicPropertySettingObject(LogicCategorySettingObject categorySettingObject, string localKey, string modelName, PropertyModelParam modelParam) : base(categorySettingObject, localKey)
		{
			this.modelName = modelName;
			// modelName is stored before the model runs, and the base constructor has already set
			// the key and category, so SetupProperty can read them.
			PropertyModels.GetPropertyModel(modelName).SetupProperty(this, modelParam);
		}

		//
		// Summary:
		//     获取算子分量数量
		public int GetAtomicComponentsCount()
		{
			// Counts only atomic components; containers are excluded.
			return componentSettingObjects.Values.Count(c => c.IsAtomic);
		}

		//
		// Summary:
		//     获取属性分量设定数据
		public LogicPropertyComponentSettingObject GetComponentSettingObject(string component)
		{
			return componentSettingObjects.TryGetValue(component);
		}
		//
		// Summary:
		//     添加属性分量设定数据(算子)
		public LogicPropertyComponentSettingObject AddComponentSettingObject(string component, Data.Types dataType, DataCombiner dataCombiner, Data baseVal = default, Type underlyingType = null)
		{
			var componentSetting = new LogicPropertyComponentSettingObject(component)
			{
				property = this,
				dataType = dataType,
				dataCombiner = dataCombiner,
				baseValue = baseVal,
				underLyingType = underlyingType
			};
			// An atomic component lists itself as its own atomic component, so any container that
			// adds it through AddSubComponents inherits its key.
			componentSetting.atomicComponents.Add(component);
			// The indexer replaces any earlier component with the same key instead of throwing.
			componentSettingObjects[component] = componentSetting;
			return componentSetting;
		}
		//
		// Summary:
		//     添加属性分量设定数据(容器)
		public LogicPropertyComponentSettingObject AddComponentSettingObject(string component, Data.Types dataType, ComponentCombiner componentCombiner, Type underlyingType = null)
		{
			// Containers get no base value, so it stays Data.Null, and their key sets start empty
			// until AddSubComponents fills them.
			var componentSetting = new LogicPropertyComponentSettingObject(component)
			{
				property = this,
				dataType = dataType,
				componentCombiner = componentCombiner,
				underLyingType = underlyingType
			};
			componentSettingObjects[component] = componentSetting;
			return componentSetting;
		}
    }
}
