/*
 * Per-component view of a query operation: a property handler reads the key, parameters, tags and
 * the component the query targets, then contributes values through TryAdd. Each value first passes
 * the current component's ILogicComponentExtension hook, then the current entity's
 * ILogicEntityExtension hook, and only then is offered to the operation, which may refuse it; the
 * outcome is logged either way. The TryAdd_ and Require_ helpers fix the component name, and the
 * two-name forms join a base and a derived name through LogicUtility.Concat_Component_Component.
 */
using Utility.DataStruct;
using Utility.DataStructure;
using Utility.GameSystem.LogicFramework.Internal;
using UnityEngine;

namespace Utility.GameSystem.LogicFramework
{
    public readonly struct OnQueryContext
    {
        public LogicQueryOperation Operation { get; }
        public ILogicEntity InvokerEntity => Operation.InvokerEntity;
        public ILogicEntity CurrentEntity { get; }
        public ILogicComponent CurrentComponent { get; }


        /// <summary>
        /// True when the operation's category matches the entity being visited.
        /// </summary>
        public bool IsLocal => Operation.IsCategory(CurrentEntity.CategoryKey);
        public string Key => Operation.Key;
        public string LocalKey => Operation.LocalKey;
        public DataList Parameters => Operation.Parameters;

        public string TargetComponent => Operation.ComponentKey;
        public ReadOnlySet<string> PropertyTags => Operation.PropertySetting.Tags;

        public LogNode_Component LogNode { get; }

        public bool IsCategory(string categoryKey)
        {
            return Operation.IsCategory(categoryKey);
        }


        public OnQueryContext(ILogicEntity currentEntity, ILogicComponent currentComponent, LogicOperation operation, LogNode_Component logNode)
        {
            this.CurrentEntity = currentEntity;
            this.CurrentComponent = currentComponent;
            // The cast throws InvalidCastException when the operation is not a
            // LogicQueryOperation, so this context is only built for queries.
            this.Operation = (LogicQueryOperation)operation;
            this.LogNode = logNode;
        }

        public bool TryAdd(string component, Data data)
        {
            // The component hook runs before the entity hook, so the entity sees data the
            // component has already reshaped; either hook is skipped when its type does not
            // implement the interface.
            if (CurrentComponent is ILogicComponentExtension componentExtension)
            {
                data = componentExtension.ProcessQueryReturnData(this, component, data);
            }
            if (CurrentEntity is ILogicEntityExtension entityExtension)
            {
                data = entityExtension.ProcessQueryReturnData(this, component, data);
            }
            // Returns the operation's verdict; the log records the processed value, not the one
            // the caller passed in.
            var ret = Operation.TryAddData(component, data);
            // The null-conditional skips logging when no log node was supplied.
            LogNode?.AddPropertyComponentData(component, data, ret);
            return ret;
        }

        public bool TryAdd_Base(Data data)
        {
            // The helpers from Base to Override each pass one fixed name and return TryAdd's
            // result unchanged.
            return TryAdd("Base", data);
        }
        public bool TryAdd_ResultOverride(Data data)
        {
            return TryAdd("ResultOverride", data);
        }
        public bool TryAdd_BaseMultiplier(Data data)
        {
            return TryAdd("BaseMultiplier", data);
        }
        public bool TryAdd_BaseOverride(Data data)
        {
            return TryAdd("BaseOverride", data);
        }
        public bool TryAdd_BaseResult(Data data)
        {
            return TryAdd("BaseResult", data);
        }
        public bool TryAdd_ExtraAdded(Data data)
        {
            return TryAdd("ExtraAdded", data);
        }
        public bool TryAdd_ExtraAddedMultiplier(Data data)
        {
            return TryAdd("ExtraAddedMultiplier", data);
        }
        public bool TryAdd_ExtraRatio(Data data)
        {
            return TryAdd("ExtraRatio", data);
        }
        public bool TryAdd_ExtraMultiplier(Data data)
        {
            return TryAdd("ExtraMultiplier", data);
        }
        public bool TryAdd_ExtraOverride(Data data)
        {
            return TryAdd("ExtraOverride", data);
        }
        public bool TryAdd_ExtraResult(Data data)
        {
            return TryAdd("ExtraResult", data);
        }
        public bool TryAdd_Multiplier(Data data)
        {
            return TryAdd("Multiplier", data);
        }
        public bool TryAdd_Added(Data data)
        {
            return TryAdd("Added", data);
        }
        public bool TryAdd_Override(Data data)
        {
            return TryAdd("Override", data);
        }

        public bool TryAdd(string baseComponent, string derivedComponent, Data data)
        {
            // Joins the two names into one component key, so TryAdd("Min", "Base", x) stores under
            // the joined key, not under "Min".
            return TryAdd(LogicUtility.Concat_Component_Component(baseComponent, derivedComponent), data);
        }
        public bool TryAdd_Enabled(Data data)
        {
            // Enabled has no single-name helper: its base value goes under Enabled joined with
            // Base, the same pattern as Min and Max.
            return TryAdd("Enabled", "Base", data);
        }
        public bool TryAdd_Enabled_Override(Data data)
        {
            return TryAdd("Enabled", "Override", data);
        }
        public bool TryAdd_Min(Data data)
        {
            return TryAdd("Min", "Base", data);
        }
        public bool TryAdd_Min_Multiplier(Data data)
        {
            return TryAdd("Min", "Multiplier", data);
        }
        public bool TryAdd_Min_Override(Data data)
        {
            return TryAdd("Min", "Override", data);
        }
        public bool TryAdd_Min_Enabled(Data data)
        {
            // Min and Max each take an Enabled part of their own, separate from the top-level
            // Enabled and Base key.
            return TryAdd("Min", "Enabled", data);
        }
        public bool TryAdd_Max(Data data)
        {
            return TryAdd("Max", "Base", data);
        }
        public bool TryAdd_Max_Multiplier(Data data)
        {
            return TryAdd("Max", "Multiplier", data);
        }
        public bool TryAdd_Max_Override(Data data)
        {
            return TryAdd("Max", "Override", data);
        }
        public bool TryAdd_Max_Enabled(Data data)
        {
            return TryAdd("Max", "Enabled", data);
        }

        public bool Require(string component)
        {
            // Asks the operation through RequireComponent about one component name and passes its
            // answer back unchanged.
            return Operation.RequireComponent(component);
        }

        public bool Require_Base()
        {
            // The Require helpers mirror the TryAdd helpers name for name, so each TryAdd helper
            // has a Require counterpart with the same component key.
            return Require("Base");
        }
        public bool Require_ResultOverride()
        {
            return Require("ResultOverride");
        }
        public bool Require_BaseMultiplier()
        {
            return Require("BaseMultiplier");
        }
        public bool Require_BaseOverride()
        {
            return Require("BaseOverride");
        }
        public bool Require_BaseResult()
        {
            return Require("BaseResult");
        }
        public bool Require_ExtraAdded()
        {
            return Require("ExtraAdded");
        }
        public bool Require_ExtraAddedMultiplier()
        {
            return Require("ExtraAddedMultiplier");
        }
        public bool Require_ExtraRatio()
        {
            return Require("ExtraRatio");
        }
        public bool Require_ExtraMultiplier()
        {
            return Require("ExtraMultiplier");
        }
        public bool Require_ExtraOverride()
        {
            return Require("ExtraOverride");
        }
        public bool Require_ExtraResult()
        {
            return Require("ExtraResult");
        }
        public bool Require_Multiplier()
        {
            return Require("Multiplier");
        }
        public bool Require_Added()
        {
            return Require("Added");
        }
        public bool Require_Override()
        {
            return Require("Override");
        }

        public bool Require(string baseComponent, string derivedComponent)
        {
            // Uses the same join as the three-argument TryAdd, so Require("Max", "Override")
            // checks the key that TryAdd_Max_Override writes.
            return Operation.RequireComponent(LogicUtility.Concat_Component_Component(baseComponent, derivedComponent));
        }
        public bool Require_Enabled()
        {
            return Require("Enabled", "Base");
        }
        public bool Require_Enabled_Override()
        {
            return Require("Enabled", "Override");
        }
        public bool Require_Min()
        {
            return Require("Min", "Base");
        }
        public bool Require_Min_Multiplier()
        {
            return Require("Min", "Multiplier");
        }
        public bool Require_Min_Override()
        {
            return Require("Min", "Override");
        }
        public bool Require_Min_Enabled()
        {
            return Require("Min", "Enabled");
        }
        public bool Require_Max()
        {
            // Require_Max asks about Max joined with Base, matching TryAdd_Max.
            return Require("Max", "Base");
        }
        public bool Require_Max_Multiplier()
        {
            return Require("Max", "Multiplier");
        }
        public bool Require_Max_Override()
        {
            return Require("Max", "Override");
        }
        public bool Require_Max_Enabled()
        {
            return Require("Max", "Enabled");
        }
    }
}
