/*
 * Reusable property model: a keyed setup routine that fills a LogicPropertySettingObject with its
 * component settings. SetupProperty wraps the target and parameters in a Context, runs the
 * routine, then gives every component still typed Null the data type and underlying type of the
 * Result component. Context is the routine's toolkit. SetResultComponent creates Result,
 * AddComponent adds plain components whose type defaults come from Result, and AddDerivedComponent
 * adds components keyed under a base component whose defaults come from that base. Because these
 * defaults are read from components that already exist, Result and any base component must be
 * added before the components that rely on them.
 */
using System;
using Utility.DataStruct;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public class PropertyModel
    {
        /// <summary>
        /// Handed to the setup routine; it holds the target setting object and the model parameters
        /// used by the helper methods below.
        /// </summary>
        public struct Context
        {
            public LogicPropertySettingObject         propertySettingObject;
            public PropertyModelParam modelParam;
            /// <summary>
            /// Base value taken straight from the model parameters.
            /// </summary>
            public Data       BaseVal => modelParam.baseVal;

            public Context(LogicPropertySettingObject propertySettingObject, PropertyModelParam modelParam)
            {
                this.propertySettingObject = propertySettingObject ?? throw new ArgumentNullException(nameof(propertySettingObject));
                this.modelParam = modelParam;
            }

            /// <summary>
            /// Result takes its underlying type from the model parameters and its show name from
            /// the LogicBuiltin.Components entry named Result.
            /// </summary>
            public LogicPropertyComponentSettingObject SetResultComponent(Data.Types dataType, ComponentCombiner propertyCombiner)
            {
                var component = propertySettingObject.AddComponentSettingObject("Result", dataType, propertyCombiner, modelParam.underlyingType);
                component.ShowName = ConstStringEnumUtility.GetItemShowname(typeof(LogicBuiltin.Components), "Result");
                return component;
            }

            /// <summary>
            /// A Null data type or a null underlying type means inherit from Result; for example,
            /// with Result typed Number, a component added with the default Null becomes Number.
            /// </summary>
            public LogicPropertyComponentSettingObject AddComponent(string component, DataCombiner dataCombiner,
                                                                                 Data             baseValue = default,
                                                                                 Data.Types       dataType  = Data.Types.Null,
                                                                                 Type             underlyingType = null)
            {
                var resultCom = propertySettingObject.GetComponentSettingObject("Result");
                dataType = dataType == Data.Types.Null ? resultCom.dataType : dataType;
                underlyingType = underlyingType ?? resultCom.underLyingType;
                var returnCom = propertySettingObject.AddComponentSettingObject(component, dataType, dataCombiner, baseValue, underlyingType);
                returnCom.ShowName = ConstStringEnumUtility.GetItemShowname(typeof(LogicBuiltin.Components), component);
                return returnCom;
            }

            /// <summary>
            /// Same as the overload above, with the combiner looked up by name in
            /// DataCombinerCenter.
            /// </summary>
            public LogicPropertyComponentSettingObject AddComponent(string component, string dataCombiner,
                                                                    Data             baseValue = default,
                                                                    Data.Types       dataType  = Data.Types.Null,
                                                                    Type             underlyingType = null)
            {
                return AddComponent(component, DataCombinerCenter.Get(dataCombiner), baseValue, dataType, underlyingType);
            }

            /// <summary>
            /// Variant for components computed from other components by a ComponentCombiner; it
            /// takes no base value and inherits defaults from Result the same way.
            /// </summary>
            public LogicPropertyComponentSettingObject AddComponent(string component, ComponentCombiner propertyCombiner, Data.Types dataType = Data.Types.Null,
                                                                    Type underlyingType = null)
            {
                var resultCom = propertySettingObject.GetComponentSettingObject("Result");
                dataType = dataType == Data.Types.Null ? resultCom.dataType : dataType;
                underlyingType = underlyingType ?? resultCom.underLyingType;
                var returnCom = propertySettingObject.AddComponentSettingObject(component, dataType, propertyCombiner, underlyingType);
                returnCom.ShowName = ConstStringEnumUtility.GetItemShowname(typeof(LogicBuiltin.Components), component);
                return returnCom;
            }

            /// <summary>
            /// The new key joins the base and component names. A Null type or null underlying type
            /// is inherited from the base component rather than from Result.
            /// </summary>
            public LogicPropertyComponentSettingObject AddDerivedComponent(string baseComponent, string component, DataCombiner dataCombiner,
                                                                           Data             baseValue = default,
                                                                           Data.Types       dataType  = Data.Types.Null,
                                                                           Type             underlyingType = null)
            {
                var baseCom = propertySettingObject.GetComponentSettingObject(baseComponent);
                dataType = dataType == Data.Types.Null ? baseCom.dataType : dataType;
                underlyingType = underlyingType ?? baseCom.underLyingType;
                var key = LogicUtility.Concat_Component_Component(baseComponent, component);
                var returnCom = propertySettingObject.AddComponentSettingObject(key, dataType, dataCombiner, baseValue, underlyingType);
                returnCom.ShowName = LogicUtility.ConcatShowName_Component_Component(baseComponent, component);
                return returnCom;
            }

            /// <summary>
            /// Looks up the named combiner in DataCombinerCenter and defers to the overload above.
            /// </summary>
            public LogicPropertyComponentSettingObject AddDerivedComponent(string baseComponent, string component, string dataCombiner,
                                                                           Data             baseValue = default,
                                                                           Data.Types       dataType  = Data.Types.Null,
                                                                           Type             underlyingType = null)
            {
                return AddDerivedComponent(baseComponent, component, DataCombinerCenter.Get(dataCombiner), baseValue, dataType, underlyingType);
            }

            /// <summary>
            /// Derived component computed by a ComponentCombiner, with the same key, show name and
            /// inheritance rules as the other derived overloads.
            /// </summary>
            public LogicPropertyComponentSettingObject AddDerivedComponent(string baseComponent, string component, ComponentCombiner componentCombiner,
                                                                           Data.Types       dataType = Data.Types.Null,
                                                                           Type             underlyingType = null)
            {
                var baseCom = propertySettingObject.GetComponentSettingObject(baseComponent);
                dataType = dataType == Data.Types.Null ? baseCom.dataType : dataType;
                underlyingType = underlyingType ?? baseCom.underLyingType;
                var key = LogicUtility.Concat_Component_Component(baseComponent, component);
                var returnCom = propertySettingObject.AddComponentSettingObject(key, dataType, componentCombiner, underlyingType);
                returnCom.ShowName = LogicUtility.ConcatShowName_Component_Component(baseComponent, component);
                return returnCom;
            }

            public LogicPropertyComponentSettingObject GetComponent(string component)               => propertySettingObject.GetComponentSettingObject(component);
            /// <summary>
            /// Shorthand for the Result component created through SetResultComponent.
            /// </summary>
            public LogicPropertyComponentSettingObject GetResultComponent()                         => GetComponent("Result");
        }


        /// <summary>
        /// Required by the constructor; passing a null routine throws ArgumentNullException.
        /// </summary>
        private readonly Action<Context> m_setupFunc;
        public           string          Key { get; }

        public PropertyModel(string key, Action<Context> setupFunc)
        {
            Key = key;
            m_setupFunc = setupFunc ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// The routine must have created the Result component, since it is read right after the
        /// routine runs.
        /// </summary>
        public void SetupProperty(LogicPropertySettingObject property, PropertyModelParam param)
        {
            var context = new Context(property, param);
            m_setupFunc(context);
            var resultComponent = property.componentSettingObjects["Result"];
            foreach (var subComponent in property.componentSettingObjects.Values)
            {
                // Components left with a Null type, such as ones added directly to the setting
                // object, take both their type and their underlying type from Result.
                if (subComponent.dataType == Data.Types.Null)
                {
                    subComponent.dataType = resultComponent.dataType;
                    subComponent.underLyingType = resultComponent.underLyingType;
                }
            }
        }
    }
}
