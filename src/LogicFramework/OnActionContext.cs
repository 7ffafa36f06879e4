/*
 * Per-component view of an action operation passed to OnAction handlers: it exposes the invoker,
 * the entity and component being visited, the action's key, parameters and tags, and lets a
 * handler attach tasks to the operation. The constructor casts the operation to
 * LogicActionOperation, so passing any other operation type throws InvalidCastException.
 */
using Utility.DataStruct;
using Utility.DataStructure;
using Utility.TaskSystem;
using Utility.GameSystem.LogicFramework.Internal;
using UnityEngine;

namespace Utility.GameSystem.LogicFramework
{
    public readonly struct OnActionContext
    {
        public LogicActionOperation Operation { get; }
        public ILogicEntity InvokerEntity => Operation.InvokerEntity;
        public ILogicEntity CurrentEntity { get; }
        public ILogicComponent CurrentComponent { get; }


        /// <summary>
        /// Local here means the operation's category matches the entity being visited, not the
        /// invoker.
        /// </summary>
        public bool IsLocal => Operation.IsCategory(CurrentEntity.CategoryKey);
        public string Key => Operation.Key;
        public string LocalKey => Operation.LocalKey;
        public DataList Parameters => Operation.Parameters;
        public ReadOnlySet<string> ActionTags => Operation.ActionSetting.Tags;

        public LogNode_Component LogNode { get; }

        public bool IsCategory(string categoryKey)
        {
            return Operation.IsCategory(categoryKey);
        }

        public OnActionContext(ILogicEntity currentEntity, ILogicComponent currentComponent, LogicOperation operation, LogNode_Component logNode)
        {
            this.CurrentEntity = currentEntity;
            this.CurrentComponent = currentComponent;
            this.Operation = (LogicActionOperation)operation;
            this.LogNode = logNode;
        }

        public void AddTask(Task task)
        {
            LogNode?.Header.AppendLine($"AddTask: {task}");
            Operation.AddTask(task);
        }
    }
}
