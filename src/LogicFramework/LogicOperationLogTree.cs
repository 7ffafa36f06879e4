/*
 * Builds a pooled text tree that records how one logic operation spread. The root describes the
 * operation, its children are the entities it reached, their children are components, and below
 * those sit messages, query data and effector blocks. Each Add method spawns a node from
 * SimplePools and attaches it with AddChild before filling it in. The operation and entity nodes
 * drop their references in OnDespawn, and Despawn hands the tree itself back to SimplePools.
 */
using System;
using Utility.DataStruct;
using Utility.PoolSystem;
using Utility.TextSystem;
using Utility.TextSystem.UnityRichText;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework
{
    public class LogicOperationLogTree : TextTree
    {
        public static LogicOperationLogTree Spawn(LogicOperation operation)
        {
            var tree = SimplePools.Spawn<LogicOperationLogTree>();
            tree.Root.Init(operation);
            return tree;
        }
        public void Despawn()
        {
            SimplePools.Despawn(this);
        }

        /// <summary>
        /// Hides the base Root with a typed view; the cast holds because CreateRoot spawns a
        /// LogNode_Operation.
        /// </summary>
        public new LogNode_Operation Root => (LogNode_Operation)base.Root;

        protected override TextTreeNode CreateRoot()
        {
            return SimplePools.Spawn<LogNode_Operation>();
        }

    }

    public class LogicOperationLogTreeNode : SimpleTextTreeNode
    {
        public LogicOperationLogTreeNode AddMessage(string message)
        {
            var child = SimplePools.Spawn<LogicOperationLogTreeNode>();
            AddChild(child);
            child.Header.AppendLine(message);
            return child;
        }
    }


    public class LogNode_Operation : LogicOperationLogTreeNode
    {
        private LogicOperation m_operation;
        public void Init(LogicOperation operation)
        {
            m_operation = operation;
            Header.AppendLine($"{operation.Type}: {operation.ToString().Bold()}");
            Header.AppendLine($"Invoker: {((object)operation.InvokerEntity).ToString().Bold()}");
            Header.AppendLine($"IsLocal: {operation.IsLocal.ToString().Bold()}");
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            // Drops the operation reference so an idle pooled node does not keep it alive.
            m_operation = null;
        }
        public LogNode_Entity AddEntity(ILogicEntity entity)
        {
            var child = SimplePools.Spawn<LogNode_Entity>();
            AddChild(child);
            child.Init(entity);
            return child;
        }
    }

    public class LogNode_Entity : LogicOperationLogTreeNode
    {
        private ILogicEntity m_entity;
        public void Init(ILogicEntity entity)
        {
            m_entity = entity;
            Header.AppendLine("[E]" + entity.Name.Bold());
        }
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            m_entity = null;
        }
        public LogNode_Component AddComponent(ILogicComponent component, string name)
        {
            var child = SimplePools.Spawn<LogNode_Component>();
            AddChild(child);
            child.Init(component, name);
            return child;
        }
    }

    public class LogNode_Component : LogicOperationLogTreeNode
    {
        public void Init(ILogicComponent component, string name)
        {
            Header.AppendLine("[C]" + name.Bold());
        }

        public LogicOperationLogTreeNode AddRemoval()
        {
            return AddMessage("Removed".Color(UnityEngine.Color.gray));
        }
        public LogicOperationLogTreeNode AddPropertyComponentData(string component, Data data, bool success)
        {
            // A rejected value is still logged, greyed and marked Failed, so the log also shows
            // data the query turned down.
            if (success)
            {
                return AddMessage($"Add {component.Bold()}: {data}");
            }
            else
            {
                return AddMessage($"Add {component.Bold()}: {data} Failed".Color(UnityEngine.Color.gray));
            }
        }

        public LogNode_Effector AddEffector(Effector.LogicEffectorContext context)
        {
            var child = SimplePools.Spawn<LogNode_Effector>();
            AddChild(child);
            child.Init(context);
            return child;
        }
    }

    public class LogNode_Effector : LogicOperationLogTreeNode
    {
        public void Init(Effector.LogicEffectorContext context)
        {
            // Points the effector context's Logger at this node's Header, so whatever the effector
            // writes lands inside this node's block.
            context.Logger = Header;
        }

        protected override void OnStart(TextBuilder builder)
        {
            // The opening brace is written before the base output and the closing one after it,
            // with one indent level between, so the effector's text appears as an indented
            // brace-enclosed block under its component.
            builder.AppendLine("{");
            builder.Indent(1);
            base.OnStart(builder);
        }

        protected override void OnEnd(TextBuilder builder)
        {
            base.OnEnd(builder);
            // Dedent comes after base.OnEnd so the node's own end output stays indented, matching
            // the Indent in OnStart.
            builder.Dedent(1);
            builder.AppendLine("}");
        }
    }
}
