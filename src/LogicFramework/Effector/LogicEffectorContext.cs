/*
 * Base pooled context for running a logic expression tree on one entity. Init writes the entity
 * id, invoker id and each positional parameter into the shared DataTable under fixed keys, so
 * nodes can read them by name. OnDespawn clears the table and both ids so a reused instance
 * carries nothing over.
 */
using System;
using Utility.DataStruct;
using Utility.ExpressionTree;
using Utility.PoolSystem;

namespace Utility.GameSystem.LogicFramework.Effector
{
    public abstract class LogicEffectorContext : ExpTreeContext
    {
        public const string Key_EntityId = "id0";
        public const string Key_InvokerId = "id1";
        private static readonly string[] ParamKeys = { "p0", "p1", "p2", "p3", "p4", "p5", "p6", "p7" };

        public static string GetParamKey(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            // The first eight keys come from the static array without building a string; index 10,
            // for example, falls through to "p10", which follows the same pattern.
            if (index < ParamKeys.Length)
            {
                return ParamKeys[index];
            }

            return $"p{index}";
        }

        // context

        public Guid EntityId { get; private set; }
        public Guid InvokerId { get; private set; }
        public DataTable DataTable { get; } = new DataTable();

        // pooling

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            DataTable.Clear();

            EntityId = default;
            InvokerId = default;
        }

        // init

        protected void Init(ILogicEntity entity, ILogicEntity invoker, DataList paramList)
        {
            EntityId = entity.Id;
            InvokerId = invoker.Id;

            DataTable[Key_EntityId] = entity.Id;
            DataTable[Key_InvokerId] = invoker.Id;

            for (int i = 0; i < paramList.Count; i++)
            {
                DataTable[GetParamKey(i)] = paramList[i];
            }

            Logger?.AppendLine($"Entity: {entity}");
        }
    }
}
