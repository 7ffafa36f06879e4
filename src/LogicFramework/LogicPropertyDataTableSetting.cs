/*
 * Stores per-property component data as a serializable table in which each PerProperty names a
 * property and holds component/data pairs. Set finds or creates the property entry and type-checks
 * the data against the registered component; Merge folds another table in through each registered
 * component's DataCombiner, skipping properties and components that are not registered. The copy
 * constructor and Clone are built on Merge. LogicPropertyDataTableSetting prunes invalid entries
 * on init, freezes the table into read-only dictionaries keyed by property and then component, and
 * answers a query whose key is a property name by adding each component's data to the context.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Utility;
using Utility.SettingSystem;
using Object = UnityEngine.Object;


using Utility.GameSystem.LogicFramework.Internal;
using Utility.Events;
using Utility.GeneralObject;



using Data = Utility.DataStruct.Data;

namespace Utility.GameSystem.LogicFramework
{
    [Serializable]
    public class LogicPropertyDataTableSettingObject : SettingObject<LogicPropertyDataTableSetting>, ICloneable
    {
        #region CLASS
        [Serializable]
        public class PerProperty : IValidatable
        {
            public string property;
            public List<ComponentDataPair> list = new List<ComponentDataPair>();

            //! CTOR
            public PerProperty(){ }
            public PerProperty(string property)
            { this.property = property; }

            /// <summary>
            /// Replaces the data of an existing component entry in place or appends a new one, so
            /// each call leaves at most one entry per component name.
            /// </summary>
            public void Set(string componentName, Data data)
            {
                // The lookup passes false, so an unregistered property or component is not created
                // here; its data is stored unchecked, and Merge drops it later.
                var setting = LogicSettingCenter.GetPropertyComponent(property, componentName, false);

                var targetDataType = setting?.DataType;

                // Null data skips the type check, so a component can be cleared to null whatever
                // its registered type; any other mismatch throws before the list is touched.
                if(targetDataType != null && !data.IsNull && data.DataType != targetDataType)
                {
                    throw new Exception(string.Format(
                        "DataType mismatched, required [{0}] but is [{1}]", 
                        targetDataType, data.DataType));
                }
                
                //! update old one, if existed;
                int index = list.FindIndex((pair)=> pair.component == componentName);
                if(index < 0)
                {
                    //! add new one if not;
                    list.Add(new ComponentDataPair(componentName, data));
                }
                else
                {
                    list[index] = new ComponentDataPair(componentName, data);
                }
            }
            /// <summary>
            /// A missing component yields default(Data), not an exception.
            /// </summary>
            public Data Get(string componentName)
            {
                int index = list.FindIndex((dataPair) => dataPair.component == componentName);
                if(index < 0)
                {
                    return default(Data);
                }

                return list[index].data;
            }
            public void RemoveInvalid()
            {
                // Iterating backwards lets RemoveAt run without skipping the element that shifts
                // into the removed slot. Of a component listed twice, the last valid entry stays.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var pair = list[i];
                    // For example, the list [A:1, B:2, A:3] keeps A:3 at i=2, keeps B at i=1, and
                    // drops A:1 at i=0 because A appears again after it, which leaves [B:2, A:3].
                    bool invalid =
                        pair.component.IsNullOrWhiteSpace() ||
                        pair.data.IsNull ||
                        list.FindIndex(i + 1, (p) => p.component == pair.component) >= 0;

                    if(invalid)
                    {
                        list.RemoveAt(i);
                    }
                }
            }

            /// <summary>
            /// Requires a non-blank property name and passes the list through ValidateItems.
            /// </summary>
            bool IValidatable.IsValid()
            {
                return
                    property.NotNullOrWhiteSpace() &&
                    list.ValidateItems();
            }
        }
        [Serializable]
        public struct ComponentDataPair : IValidatable
        {
            public string component;
            public Data   data;

            public ComponentDataPair(string componentName, Data data)
            {
                this.component = componentName;
                this.data = data;
            }

            /// <summary>
            /// A pair is valid only if its component name is non-blank and its data has a value;
            /// string data must also be non-blank.
            /// </summary>
            bool IValidatable.IsValid()
            {
                bool result = component.NotNullOrWhiteSpace() && data.HasValue;
                if(data.IsString)
                {
                    result &= data.AsString().NotNullOrWhiteSpace();
                }
                return result;
            }
        }
        #endregion
        #region FIELDS & PROPERTIES
        [SerializeField]
        public List<PerProperty> dataList = new List<PerProperty>();
        #endregion
        #region METHODS
        public LogicPropertyDataTableSettingObject() { }
        /// <summary>
        /// Copying goes through Merge, so only registered properties and components are copied, and
        /// each value is passed through its DataCombiner with the empty old value instead of being
        /// taken verbatim.
        /// </summary>
        public LogicPropertyDataTableSettingObject(LogicPropertyDataTableSettingObject source)
        {
            if(source != null)
            {
                Merge(source);
            }
        }
        public void Set(string categoryProperty, string component, Data data)
        { GetProperty(categoryProperty, true).Set(component, data); }
        /// <summary>
        /// Category and property are joined by LogicUtility into the single key that the string
        /// overload stores under.
        /// </summary>
        public void Set((string category, string property) categoryProperty, string component, Data data)
        {
            string categoryBehaviour = LogicUtility.Concat_Category_Behaviour(categoryProperty.category, categoryProperty.property);
            Set(categoryBehaviour, component, data);
        }
        /// <summary>
        /// The component and behaviour are joined into one component name, and the call then
        /// continues through the category/property overload.
        /// </summary>
        public void Set((string category, string property) categoryProperty, (string component, string behaviour) component, Data data)
        {
            string componentComponent = LogicUtility.Concat_Component_Component(component.component, component.behaviour);
            Set(categoryProperty, componentComponent, data);
        }
        /// <summary>
        /// "Base" is the component name these shortcuts write to.
        /// </summary>
        public void SetBase(string categoryProperty, Data data)
        { Set(categoryProperty, "Base", data); }
        public void SetBase((string category, string property) categoryProperty, Data data)
        { Set(categoryProperty, "Base", data); }
        /// <summary>
        /// This is a linear search by name; with createNew the new entry is appended, and the
        /// method never returns null in that mode.
        /// </summary>
        public PerProperty GetProperty(string property, bool createNew = false)
        {
            int index = dataList.FindIndex((p) => p.property == property);

            if(index < 0)
            {
                if(createNew)
                {
                    var result = new PerProperty(property);
                    dataList.Add(result);
                    return result;
                }
                else
                {
                    return null;
                }
            }

            return dataList[index];
        }
        public Data GetPropertyComponent(string property, string componentName)
        {
            var perProperty = GetProperty(property, false);

            if(perProperty != null)
            {
                return perProperty.Get(componentName);
            }

            // A missing property returns Data.Null, whereas a missing component inside an existing
            // property returns default(Data) from PerProperty.Get.
            return Data.Null;
        }
        public int GetIndex(string property)
        { return dataList.FindIndex((p) => p.property == property); }
        public bool ContainsProperty(string property)
        { return GetIndex(property) >= 0; }
        public void Clear()
        { dataList.Clear(); }
        public void Merge(LogicPropertyDataTableSettingObject other)
        {
            foreach (var perProperty in other.dataList)
            {
                string propertyName = perProperty.property;

                // Properties that are not registered in LogicSettingCenter are skipped entirely,
                // as are unregistered components below.
                var propertyObject = LogicSettingCenter.GetProperty(propertyName, false);

                if(propertyObject == null)
                    continue;

                foreach (var pair in perProperty.list)
                {
                    string componentName = pair.component;
                    var propertyComponentSetting = propertyObject.GetComponentSetting(componentName);

                    if(propertyComponentSetting == null)
                        continue;

                    var data = pair.data;
                    // Entries without a value are ignored, so they never overwrite data already in
                    // this table.
                    if(data.HasValue)
                    {
                        var old = this.GetPropertyComponent(propertyName, componentName);

                        // The combiner receives the current value in this table (empty if absent)
                        // and the incoming value; the result is written back through Set, which
                        // type-checks it again and can throw.
                        var combineResult = propertyComponentSetting
                            .DataCombiner
                            .Invoke(old, data);

                        this.Set(propertyName, componentName, combineResult);
                    }
                }
            }
        }
        /// <summary>
        /// Iterates backwards so RemoveAt is safe; it drops null entries, entries with a blank
        /// property name, and entries left empty after their own pruning, but it does not merge
        /// duplicate property names.
        /// </summary>
        public void RemoveInvalid()
        {
            for (int i = dataList.Count - 1; i >= 0; i--)
            {
                var perProperty = dataList[i];

                bool invalid = false;

                if(perProperty == null)
                {
                    invalid = true;
                } 
                else if(perProperty.property.IsNullOrWhiteSpace())
                {
                    invalid = true;
                }
                else
                {
                    perProperty.RemoveInvalid();
                    if(perProperty.list.Count == 0)
                    {
                        invalid = true;
                    }
                }

                if(invalid)
                {
                    dataList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Clone uses the copy constructor, so it has the same filtering and combining behaviour as
        /// Merge.
        /// </summary>
        object ICloneable.Clone() { return new LogicPropertyDataTableSettingObject(this); }

        public override bool IsValid()
        { return dataList.ValidateItems(); }
        #endregion
    }
    public class LogicPropertyDataTableSetting : LogicSetting<LogicPropertyDataTableSettingObject>
    {
        #region FIELDS & PROPERTIES
        /// <summary>
        /// Assigned only in OnInit; OnQuery dereferences it, so it relies on initialization having
        /// run first.
        /// </summary>
        public ReadOnlyDictionary<string, ReadOnlyDictionary<string, Data>> PropertyDataDict { get; private set; }
        #endregion
        #region METHODS
        /// <summary>
        /// Invalid and repeated component entries are removed before the dictionaries are built.
        /// Duplicated property names would fail the outer build if the helper rejects them.
        /// </summary>
        protected override void OnInit()
        {
            // After pruning, component names are unique within each property, so the inner
            // ToDictionary cannot fail on a duplicate component; each inner dictionary is then
            // wrapped read-only and keyed under its property name.
            base.OnInit();

            //! REMOVE INVALID
            SettingObject.RemoveInvalid();

            //! INIT
            PropertyDataDict = SettingObject
                .dataList
                .Select((perProperty)=>(perProperty: perProperty, propertyName: perProperty.property))
                .Select((a) => 
                    (a, dataDict: a.perProperty.list.ToDictionary((pair)=>pair.component, (pair)=>pair.data)))
                .Select((a)=> (propertyName:a.a.propertyName, dataDict:a.dataDict.ToReadOnly()))
                .ToReadOnlyDictionary((p)=>p.Item1, (p)=>p.Item2);
        }
        /// <summary>
        /// context.Key is treated as a property name, and each of that property's component/data
        /// pairs is offered to the context.
        /// </summary>
        protected override bool OnQuery(OnQueryContext context)
        {
            if(PropertyDataDict.TryGetValue(context.Key, out var dict))
            {
                bool hasValue = false;
                foreach (var pair in dict)
                {
                    // The non-short-circuit |= offers every pair even after a success; for
                    // example, if Base is accepted and Buff is rejected, the result is still true.
                    hasValue |= context.TryAdd(pair.Key, pair.Value);
                }
                return hasValue;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
