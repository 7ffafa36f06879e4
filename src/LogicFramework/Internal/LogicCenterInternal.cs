/*
 * Static facade over one shared LogicEntityGraph. Entities are added, removed and looked up by
 * Guid, relations are created as paired edges, and query, event and action operations are
 * dispatched to the graph. Every method forwards to that single static graph, so all callers share
 * one state. ExecuteOperation can wrap a run in a log tree: when LogicCenter.Setting asks for
 * logging, a tree is spawned and its root is attached to the operation and passed to the graph.
 * After the run the tree's text is written to the Unity console and the tree is despawned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.GameSystem.LogicFramework.Definition;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public static class LogicCenterInternal
    {
        public static readonly LogicEntityGraph EntityGraph = new LogicEntityGraph();

        public static uint StructureVersionNumber => EntityGraph.StructureVersionNumber;

        /// <summary>
        /// 添加单位实体
        /// </summary>
        /// <param name="entity"></param>
        public static void AddEntity(ILogicEntity entity)
        {
            EntityGraph.AddNode(entity);
        }

        /// <summary>
        /// 移除单位实体
        /// </summary>
        /// <param name="entity"></param>
        public static void RemoveEntity(ILogicEntity entity)
        {
            EntityGraph.RemoveNode(entity);
        }

        /// <summary>
        /// 移除单位实体
        /// </summary>
        /// <param name="id"></param>
        public static void RemoveEntity(Guid id)
        {
            EntityGraph.RemoveNode(id);
        }

        /// <summary>
        /// 是否包含该节点
        /// </summary>
        public static bool ContainsEntity(Guid id)
        {
            // True exactly when GetEntity returns a non-null entity for this id.
            return GetEntity(id) != null;
        }

        /// <summary>
        /// 获取指定单位实体
        /// </summary>
        /// <param name="id">单位实体Guid索引</param>
        public static ILogicEntity GetEntity(Guid id)
        {
            return EntityGraph.GetEntity(id);
        }

        /// <summary>
        /// 获取指定单位实体
        /// </summary>
        /// <param name="id">单位实体Guid索引</param>
        /// <param name="relation">关系</param>
        public static ILogicEntity GetEntity(Guid id, LogicRelationSetting relation)
        {
            return EntityGraph.GetEntity(id, relation);
        }

        /// <summary>
        /// 从指定单位实体中获取特定关系下关联实体组(泛型版本)
        /// </summary>
        /// <typeparam name="T">预期返回的单位实体类型</typeparam>
        /// <param name="id">单位实体Guid索引</param>
        /// <param name="relation">单位实体间关系索引</param>
        /// <param name="collection">ICollection列表</param>
        public static void GetEntityGroup<T>(Guid id, LogicRelationSetting relation, ICollection<T> collection)
            where T : ILogicEntity
        {
            // Appends to whatever the collection already holds. Each entity is cast to T, so an
            // entity of another type throws InvalidCastException, possibly after earlier items
            // were already added.
            var entityList = GetEntityGroup(id, relation);
            for (var i = 0; i < entityList.Count; ++i)
            {
                collection.Add((T) entityList[i]);
            }
        }

        /// <summary>
        /// 从指定单位实体中获取特定关系下关联实体组(以Guid返回)
        /// </summary>
        /// <param name="id">单位实体Guid索引</param>
        /// <param name="relation">单位实体间关系索引</param>
        /// <param name="collection">ICollection列表</param>
        public static void GetEntityGroup(Guid id, LogicRelationSetting relation, ICollection<Guid> collection)
        {
            // Only the Ids are appended, after whatever the collection already contains.
            var entityList = GetEntityGroup(id, relation);
            for (var i = 0; i < entityList.Count; ++i)
            {
                collection.Add(entityList[i].Id);
            }
        }

        /// <summary>
        /// 从指定单位实体中获取特定关系下关联实体组(缺省以LogicEntity返回)
        /// </summary>
        /// <param name="id">单位实体Guid索引</param>
        /// <param name="relation">单位实体间关系索引</param>
        /// <returns>关联实体组</returns>
        public static IReadOnlyList<ILogicEntity> GetEntityGroup(Guid id, LogicRelationSetting relation)
        {
            return EntityGraph.GetEntityGroup(id, relation);
        }

        /// <summary>
        /// 关联两个单位实体
        /// </summary>
        public static void Connect(Guid from, Guid to, LogicRelationSetting relation)
        {
            // Both directions are stored: from→to with the relation and to→from with
            // relation.Backward, so each side holds an edge to the other.
            EntityGraph.AddEdge(from, to, relation);
            EntityGraph.AddEdge(to, from, relation.Backward);
        }

        public static void Disconnect(Guid from, Guid to)
        {
            // Removes the edge in each direction, matching the pair that Connect creates.
            EntityGraph.RemoveEdge(from, to);
            EntityGraph.RemoveEdge(to, from);
        }

        public static bool ShouldDebugOperation(LogicOperation operation)
        {
            return LogicCenter.Setting.ShouldLogOperation(operation);
        }

        public static void ExecuteOperation(LogicOperation operation)
        {
            // Logging is decided per operation. When it is off, logic stays null, and every ?.
            // below passes null to the graph.
            var logic = ShouldDebugOperation(operation)
                ? LogicOperationLogTree.Spawn(operation) : null;
            // Set before dispatch so the operation carries the log root while the graph runs it;
            // it is null when not logging.
            operation.LogNode = logic?.Root;

            // Each cast assumes Type matches the operation's runtime class; a mismatch throws
            // InvalidCastException.
            switch (operation.Type)
            {
                case LogicOperation.Types.Query:
                    EntityGraph.ExecuteQuery((LogicQueryOperation) operation, logic?.Root);
                    break;
                case LogicOperation.Types.Event:
                    EntityGraph.ExecuteEvent((LogicEventOperation) operation, logic?.Root);
                    break;
                case LogicOperation.Types.Action:
                    EntityGraph.ExecuteAction((LogicActionOperation) operation, logic?.Root);
                    break;
                default:
                    // Any Types value other than the three cases above is rejected before the
                    // graph runs anything.
                    throw new ArgumentOutOfRangeException();
            }

            // The log is printed only once the whole operation has finished. The tree is then
            // despawned and LogNode cleared, so the operation holds no reference to a released
            // tree.
            if (logic != null)
            {
                Debug.Log(logic.GetText());
                logic.Despawn();
                operation.LogNode = null;
            }
        }
    }
}
