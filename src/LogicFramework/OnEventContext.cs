/*
 * Gives an event handler the operation's invoker, the current entity and component, key,
 * parameters and event tags, and lets it queue actions on the event; the constructor's cast throws
 * if the operation is not a LogicEventOperation.
 */
using Utility.DataStruct;
using Utility.DataStructure;
using Utility.GameSystem.LogicFramework.Internal;
using UnityEngine;

namespace Utility.GameSystem.LogicFramework
{
    /// <summary>
    /// Read-only view of an event operation for one component, the one handling it.
    /// </summary>
    public readonly struct OnEventContext
    {
        public LogicEventOperation Operation { get; }
        public ILogicEntity InvokerEntity => Operation.InvokerEntity;
        public ILogicEntity CurrentEntity { get; }
        public ILogicComponent CurrentComponent { get; }


        /// <summary>
        /// Compares the operation's category with the visited entity's CategoryKey rather than the
        /// invoker's.
        /// </summary>
        public bool IsLocal => Operation.IsCategory(CurrentEntity.CategoryKey);
        public string Key => Operation.Key;
        public string LocalKey => Operation.LocalKey;
        public DataList Parameters => Operation.Parameters;
        public ReadOnlySet<string> EventTags => Operation.EventSetting.Tags;

        public LogNode_Component LogNode { get; }

        public bool IsCategory(string categoryKey)
        {
            return Operation.IsCategory(categoryKey);
        }
        public OnEventContext(ILogicEntity currentEntity, ILogicComponent currentComponent, LogicOperation operation, LogNode_Component logNode)
        {
            this.CurrentEntity = currentEntity;
            this.CurrentComponent = currentComponent;
            this.Operation = (LogicEventOperation)operation;
            this.LogNode = logNode;
        }

        public void AddAction(ActionContext action)
        {
            // Pass an ActionContext that has not been executed: when a log node exists its Key is
            // read here, and Execute leaves ActionOperation null.
            LogNode?.Header.AppendLine("AddAction: " + action.ActionOperation.Key);
            Operation.AddAction(action);
        }
    }
}
