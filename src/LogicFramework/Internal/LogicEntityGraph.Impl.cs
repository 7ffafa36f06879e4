/*
 * Keeps logic entities in a Guid-keyed directed graph whose edges carry relation settings, and
 * sends query, event and action operations to the components of the entities reached through those
 * relations. LogicEntityGraph owns pooled LogicEntityGraphNode and LogicEntityGraphEdge objects
 * and raises StructureVersionNumber on each structure change. Each node compares that number with
 * the stamps on its cached neighbour lists and rebuilds a list lazily when they differ. The
 * Execute methods find the invoker's node and pick the targets: the invoker alone, a cached
 * reachable set, or a filtered depth-first walk. They then call ExecuteOperation on each target,
 * which remembers per operation type and cache key which components returned true on their first
 * run and later runs only those.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Utility.GraphSystem;
using Utility.PoolSystem;

namespace Utility.GameSystem.LogicFramework.Internal
{
    /// <summary>
    /// Nodes are keyed by their entity's Id in keyNodeDict, so one Guid maps to at most one node.
    /// </summary>
    public class LogicEntityGraph : KeyedBaseGraph<Guid>
    {
        /// <summary>
        /// Node caches stamp themselves with this counter, and a cache whose stamp differs from it
        /// is stale. It rises by one per structure change and goes back to 0 on Clear.
        /// </summary>
        public uint StructureVersionNumber { get; private set; }

        /// <summary>
        /// Returns null when the id has no node or when its node is not a LogicEntityGraphNode.
        /// </summary>
        public ILogicEntity GetEntity(Guid id)
        {
            if (keyNodeDict.TryGetValue(id, out var node))
            {
                if (node is LogicEntityGraphNode node1)
                {
                    return node1.Entity;
                }
            }

            return null;
        }

        /// <summary>
        /// Self-loops are turned off, so no relation edge links an entity to itself.
        /// </summary>
        protected override bool AllowSelfConnection => false;

        /// <summary>
        /// Runs the base handling first and then bumps the version, so each node cache stamped with
        /// the old number rebuilds on its next access. For example, a query cache stamped 7 is
        /// rebuilt once the graph reaches 8.
        /// </summary>
        protected override void OnStructureChanged()
        {
            base.OnStructureChanged();
            StructureVersionNumber++;
        }

        /// <summary>
        /// The version is reset together with the graph contents.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            StructureVersionNumber = 0;
        }

        /// <summary>
        /// Takes a node from the pool and binds it to this graph and the entity, keyed by
        /// entity.Id, with its category found from entity.CategoryKey. If CanAddNode refuses it,
        /// the node goes straight back to the pool and the caller gets null, so callers have to
        /// check the result.
        /// </summary>
        public LogicEntityGraphNode AddNode(ILogicEntity entity)
        {
            var node = SimplePools.Spawn<LogicEntityGraphNode>(entity);
            node.Init(this, entity);
            if (CanAddNode(node))
            {
                OnAddNode(node);
                return node;
            }

            SimplePools.Despawn(node);
            return null;
        }

        /// <summary>
        /// An id with no node is ignored.
        /// </summary>
        public void RemoveNode(Guid id)
        {
            if (keyNodeDict.TryGetValue(id, out var node))
            {
                OnRemoveNode(node);
            }
        }

        /// <summary>
        /// Removes by entity.Id, so entity has to be non-null.
        /// </summary>
        public void RemoveNode(ILogicEntity entity)
        {
            RemoveNode(entity.Id);
        }

        /// <summary>
        /// Uses the same pool-then-check flow as AddNode: a rejected edge goes back to the pool and
        /// nothing is reported to the caller.
        /// </summary>
        public void AddEdge(LogicEntityGraphNode from, LogicEntityGraphNode to, LogicRelationSetting relation)
        {
            var edge = SimplePools.Spawn<LogicEntityGraphEdge>();
            edge.Init(this, from, to, relation);
            if (CanAddEdge(edge))
            {
                OnAddEdge(edge);
            }
            else
            {
                SimplePools.Despawn(edge);
            }
        }

        /// <summary>
        /// Looks up both nodes by Guid and hands them to the overload above; the relation is stored
        /// on the edge, not on the nodes.
        /// </summary>
        public void AddEdge(Guid from, Guid to, LogicRelationSetting relation)
        {
            var fromNode = GetNode<LogicEntityGraphNode>(from);
            var toNode = GetNode<LogicEntityGraphNode>(to);
            AddEdge(fromNode, toNode, relation);
        }

        /// <summary>
        /// Removes every edge from one node to the other whatever its relation; if either id is
        /// unknown, nothing happens.
        /// </summary>
        public void RemoveEdge(Guid from, Guid to)
        {
            var fromNode = GetNode<LogicEntityGraphNode>(from);
            var toNode = GetNode<LogicEntityGraphNode>(to);
            if (fromNode != null && toNode != null)
            {
                var edges = fromNode.EdgesOut;
                // Walks the out-edges from the end, so an edge dropped from this list inside the
                // loop does not shift the ones still to be checked.
                for (var i = edges.Count - 1; i >= 0; i--)
                {
                    var edge = edges[i];
                    if (edge.To == toNode)
                    {
                        OnRemoveEdge(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when id has no node; otherwise returns the first entity related through
        /// relation, which throws for group relations.
        /// </summary>
        public ILogicEntity GetEntity(Guid id, LogicRelationSetting relation)
        {
            var node = GetNode<LogicEntityGraphNode>(id);
            return node?.GetEntity(relation);
        }

        /// <summary>
        /// Returns null when id has no node; otherwise returns the lazily built entity list of the
        /// relation's node cache.
        /// </summary>
        public IReadOnlyList<ILogicEntity> GetEntityGroup(Guid id, LogicRelationSetting relation)
        {
            var node = GetNode<LogicEntityGraphNode>(id);
            return node?.GetEntityGroup(relation);
        }

        /// <summary>
        /// Runs a query on the components of the chosen targets, then calls operation.GetData once
        /// after all of them. IsLocal runs the invoker only. CanUseCachedTargets uses the invoker's
        /// precomputed query set, with no entity or relation filter and no extra relations.
        /// Otherwise a filtered depth-first walk starts at the invoker.
        /// </summary>
        public void ExecuteQuery(LogicQueryOperation operation, LogNode_Operation logNode)
        {
            // The invoker's entity needs a node in this graph, since that node is used directly
            // below.
            var invokerNode = GetNode<LogicEntityGraphNode>(operation.InvokerEntity.Id);
            if (operation.IsLocal)
            {
                // A log sub-node is made for each visited entity, but only when a log node was
                // passed in.
                var subNode = logNode?.AddEntity(invokerNode.Entity);
                invokerNode.ExecuteOperation(operation, subNode);
            }
            else
            {
                if (operation.CanUseCachedTargets)
                {
                    // The cached set holds the invoker itself plus every node reachable through
                    // each visited node's default query target relations.
                    var targetNodes = invokerNode.GetNodeCache_Query().list;
                    for (var i = 0; i < targetNodes.Count; i++)
                    {
                        var targetNode = targetNodes[i];
                        var subNode = logNode?.AddEntity(targetNode.Entity);
                        targetNode.ExecuteOperation(operation, subNode);
                    }
                }
                else
                {
                    // This visited set lives for the whole walk and is disposed when this branch
                    // ends.
                    using var nodeSet = Buffers.SpawnSet<LogicEntityGraphNode>();

                    // Visits one node reached through relationSetting, which is null only for the
                    // invoker. A node is marked visited before the entity filter runs, so an
                    // entity rejected through one relation is not retried through another. For
                    // example, if B is first reached via R1 and FilterEntity(R1, B) is false,
                    // reaching B later via R2 skips it.
                    void DoNode(LogicRelationSetting relationSetting, LogicEntityGraphNode node)
                    {
                        if (nodeSet.Contains(node))
                        {
                            return;
                        }

                        nodeSet.Add(node);
                        // The invoker never goes through FilterEntity.
                        if (relationSetting != null)
                        {
                            if (!operation.FilterEntity(relationSetting, node.Entity))
                            {
                                return;
                            }
                        }

                        var subNode = logNode?.AddEntity(node.Entity);
                        node.ExecuteOperation(operation, subNode);
                        // Default targets come from the visited node's own category, so the set of
                        // relations followed can change at each step.
                        if (operation.UseDefaultTargets)
                        {
                            foreach (var targetR in node.CategorySetting.Relations.Relation_DefaultQueryTarget)
                            {
                                DoRelation(targetR);
                            }
                        }

                        // Extra target relations are followed only from the invoker, not from
                        // nodes further out.
                        if (relationSetting == null)
                        {
                            foreach (var targetR in operation.ExtraTargetRelations)
                            {
                                DoRelation(targetR);
                            }
                        }

                        // Follows one relation from the current node when FilterRelation accepts
                        // it. Targets come from the node's relation cache, so a stale cache is
                        // rebuilt at this point; a null cache visits nothing.
                        void DoRelation(LogicRelationSetting targetR)
                        {
                            if (!operation.FilterRelation(targetR))
                            {
                                return;
                            }

                            var nodes = node.GetNodeCache_Relation(targetR)?.list;
                            if (nodes != null)
                            {
                                for (var i = 0; i < nodes.Count; i++)
                                {
                                    DoNode(targetR, nodes[i]);
                                }
                            }
                        }
                    }

                    // Starting with a null relation marks the invoker as the root for the checks
                    // above.
                    DoNode(null, invokerNode);
                }
            }

            // Called after all targets have run, in every mode.
            operation.GetData();
        }

        /// <summary>
        /// Picks targets the same way as ExecuteQuery, but uses the default event target relations
        /// and the invoker's event cache.
        /// </summary>
        public void ExecuteEvent(LogicEventOperation operation, LogNode_Operation logNode)
        {
            var invokerNode = GetNode<LogicEntityGraphNode>(operation.InvokerEntity.Id);
            if (operation.IsLocal)
            {
                var subNode = logNode?.AddEntity(invokerNode.Entity);
                invokerNode.ExecuteOperation(operation, subNode);
            }
            else
            {
                if (operation.CanUseCachedTargets)
                {
                    // Precomputed set built from default event target relations, with the invoker
                    // included.
                    var targetNodes = invokerNode.GetNodeCache_Event().list;
                    for (var i = 0; i < targetNodes.Count; i++)
                    {
                        var targetNode = targetNodes[i];
                        var subNode = logNode?.AddEntity(targetNode.Entity);
                        targetNode.ExecuteOperation(operation, subNode);
                    }
                }
                else
                {
                    using var nodeSet = Buffers.SpawnSet<LogicEntityGraphNode>();

                    void DoNode(LogicRelationSetting relation, LogicEntityGraphNode node)
                    {
                        if (nodeSet.Contains(node))
                        {
                            return;
                        }

                        nodeSet.Add(node);
                        // As in the query walk, a node is already marked visited here, so a failed
                        // filter excludes it for the rest of the walk.
                        if (relation != null)
                        {
                            if (!operation.FilterEntity(relation, node.Entity))
                            {
                                return;
                            }
                        }

                        var subNode = logNode?.AddEntity(node.Entity);
                        node.ExecuteOperation(operation, subNode);
                        if (operation.UseDefaultTargets)
                        {
                            // Event walks follow Relation_DefaultEventTarget, not the query list.
                            foreach (var targetR in node.CategorySetting.Relations.Relation_DefaultEventTarget)
                            {
                                DoRelation(targetR);
                            }
                        }

                        if (relation == null)
                        {
                            // Extra target relations are followed only from the invoker.
                            foreach (var targetR in operation.ExtraTargetRelations)
                            {
                                DoRelation(targetR);
                            }
                        }

                        void DoRelation(LogicRelationSetting targetR)
                        {
                            if (!operation.FilterRelation(targetR))
                            {
                                return;
                            }

                            var nodes = node.GetNodeCache_Relation(targetR)?.list;
                            if (nodes != null)
                            {
                                for (var i = 0; i < nodes.Count; i++)
                                {
                                    DoNode(targetR, nodes[i]);
                                }
                            }
                        }
                    }

                    DoNode(null, invokerNode);
                }
            }

            // Actions run only after every target's components have handled the event, and
            // GetResultTask comes after them.
            operation.ExecuteActions();
            operation.GetResultTask();
        }

        /// <summary>
        /// Actions go to the invoker alone; no relation is followed.
        /// </summary>
        public void ExecuteAction(LogicActionOperation operation, LogNode_Operation logNode)
        {
            var invokerNode = GetNode<LogicEntityGraphNode>(operation.InvokerEntity.Id);
            var subNode = logNode?.AddEntity(invokerNode.Entity);
            invokerNode.ExecuteOperation(operation, subNode);
            operation.GetResultTask();
        }
    }

    /// <summary>
    /// Directed edge that records which relation links From to To.
    /// </summary>
    public class LogicEntityGraphEdge : KeyedGraphEdge<Guid>
    {
        public LogicRelationSetting Relation { get; private set; }

        /// <summary>
        /// Casts the base ends to LogicEntityGraphNode; any other node type there would throw
        /// InvalidCastException.
        /// </summary>
        public new LogicEntityGraphNode From
        {
            get => (LogicEntityGraphNode)base.From;
        }

        public new LogicEntityGraphNode To
        {
            get => (LogicEntityGraphNode)base.To;
        }

        public void Init(LogicEntityGraph graph, LogicEntityGraphNode from, LogicEntityGraphNode to,
            LogicRelationSetting relationSetting)
        {
            base.Init(graph, from, to);
            this.Relation = relationSetting;
        }

        /// <summary>
        /// Clears the relation so a pooled edge keeps no setting from its previous use.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            this.Relation = null;
        }
    }

    /// <summary>
    /// Graph vertex for one entity. Besides the entity and its category setting, it holds the
    /// neighbour caches and the per-operation component lists.
    /// </summary>
    public class LogicEntityGraphNode : KeyedGraphNode<Guid>
    {
        public ILogicEntity Entity { get; private set; }

        public LogicCategorySetting CategorySetting { get; private set; }
        protected new LogicEntityGraph Graph => (LogicEntityGraph)base.Graph;

        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);
            OnSpawn_ComponentCache();
        }

        /// <summary>
        /// Before the node returns to the pool, drops everything tied to the old entity: component
        /// state, relation and shortcut caches, and the query and event sets.
        /// </summary>
        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Entity = null;
            CategorySetting = null;
            OnDespawn_ComponentCache();
            m_relationNodesCache.Clear();
            m_shortcutNodesCache.Clear();
            m_queryNodesCache.Reset();
            m_eventNodesCache.Reset();
        }

        /// <summary>
        /// A list of nodes plus the graph version it was built for.
        /// </summary>
        public class NodeCache : PoolItem
        {
            public readonly List<LogicEntityGraphNode> list = new();
            private readonly List<ILogicEntity> m_entities = new();
            public uint cachedVersionNumber;

            /// <summary>
            /// Built from list on first read and then reused. It is rebuilt only after Reset
            /// empties it, so list must not change without a Reset. When list is empty, the rebuild
            /// runs on every read and yields an empty list.
            /// </summary>
            public List<ILogicEntity> Entities
            {
                get
                {
                    if (m_entities.Count == 0)
                    {
                        foreach (var node in list)
                        {
                            m_entities.Add(node.Entity);
                        }
                    }

                    return m_entities;
                }
            }

            protected override void OnDespawn(PoolEventContext context)
            {
                base.OnDespawn(context);
                Reset();
            }

            /// <summary>
            /// A reset cache matches only a graph version of 0, so each caller that refills it
            /// stamps the current version afterwards.
            /// </summary>
            public void Reset()
            {
                cachedVersionNumber = 0;
                list.Clear();
                m_entities.Clear();
            }
        }

        /// <summary>
        /// Maps each relation setting to its own NodeCache.
        /// </summary>
        private class NodeCacheDict : Utility.DataStructure.PooledAutoItemDictionary<LogicRelationSetting, NodeCache>
        {
        }

        /// <summary>
        /// Direct-relation caches, filled from this node's out-edges.
        /// </summary>
        private readonly NodeCacheDict m_relationNodesCache = new();
        /// <summary>
        /// Shortcut-relation caches, each holding the end of a walk along a ShortcutPath.
        /// </summary>
        private readonly NodeCacheDict m_shortcutNodesCache = new();
        /// <summary>
        /// Nodes reachable through default query target relations, this node included.
        /// </summary>
        private readonly NodeCache m_queryNodesCache = new();
        /// <summary>
        /// Nodes reachable through default event target relations, this node included.
        /// </summary>
        private readonly NodeCache m_eventNodesCache = new();

        private LogicEntityGraphNode()
        {
            OnCreate_ComponentCache();
        }

        /// <summary>
        /// Keys the node by entity.Id and looks up the category setting from entity.CategoryKey.
        /// GetNodeCache_Query, GetNodeCache_Event and the execute walks read CategorySetting on
        /// each node they visit, so it needs to be non-null there.
        /// </summary>
        public void Init(LogicEntityGraph graph, ILogicEntity entity)
        {
            Init(graph, entity.Id);

            this.Entity = entity;
            this.CategorySetting = LogicSettingCenter.GetCategorySetting(entity.CategoryKey);
        }

        private void OnCreate_ComponentCache()
        {
        }

        private void OnSpawn_ComponentCache()
        {
        }

        /// <summary>
        /// Component state is dropped together with the rest of the node on despawn.
        /// </summary>
        private void OnDespawn_ComponentCache()
        {
            ResetComponents();
        }

        /// <summary>
        /// Returns this node's neighbours through one relation, rebuilding them when the graph
        /// version has changed. A shortcut relation is resolved hop by hop along ShortcutPath; a
        /// direct relation comes from the out-edges. Returns null only when the dictionary lookup
        /// does.
        /// </summary>
        public NodeCache GetNodeCache_Relation(LogicRelationSetting relationSetting)
        {
            var relationNodes = (relationSetting.IsShortcut ? m_shortcutNodesCache : m_relationNodesCache).Get(
                relationSetting, true);
            if (relationNodes != null)
            {
                if (relationNodes.cachedVersionNumber != Graph.StructureVersionNumber)
                {
                    // Stamped before rebuilding, so a nested call that reaches this same cache
                    // during the shortcut walk sees it as current and returns instead of
                    // rebuilding again.
                    relationNodes.cachedVersionNumber = Graph.StructureVersionNumber;

                    if (relationSetting.IsShortcut)
                    {
                        // Reset also empties the entity list built from the old nodes.
                        relationNodes.Reset();
                        // Reset zeroed the stamp, so it is set again before the walk for the same
                        // reason.
                        relationNodes.cachedVersionNumber = Graph.StructureVersionNumber;

                        // The list is rewritten in place. It starts as this node alone and, after
                        // each hop, holds the union of the previous nodes' targets through that
                        // hop. For example, with ShortcutPath [A, B], {this} becomes the A-targets
                        // of this, then the B-targets of those, with duplicates folded by the set.
                        // An empty path leaves only this node.
                        var list = relationNodes.list;
                        list.Clear();
                        list.Add(this);

                        // Scratch set for the next hop's nodes, cleared after each hop.
                        using var nextNodes = Buffers.SpawnSet<LogicEntityGraphNode>();

                        for (var i = 0; i < relationSetting.ShortcutPath.Count; i++)
                        {
                            if (list == null)
                            {
                                break;
                            }

                            var relation2 = relationSetting.ShortcutPath[i];
                            foreach (var node in list)
                            {
                                // Each hop may itself be a shortcut, which the recursive call
                                // resolves; a null cache adds nothing.
                                nextNodes.AddRangeOrNull(node.GetNodeCache_Relation(relation2)?.list);
                            }

                            list.Clear();
                            list.AddRange(nextNodes);
                            nextNodes.Clear();
                        }
                    }
                    else
                    {
                        // One stale direct relation rebuilds all of them at once. Each cache is
                        // emptied and stamped, then each out-edge's target is appended under the
                        // edge's relation. A relation with no edges ends up as a current, empty
                        // cache.
                        foreach (var cache in m_relationNodesCache.Values)
                        {
                            cache.Reset();
                            cache.cachedVersionNumber = Graph.StructureVersionNumber;
                        }

                        foreach (LogicEntityGraphEdge edge in edgesOut)
                        {
                            // Targets are appended in edgesOut order; if two edges share a
                            // relation and a target, that target appears twice.
                            m_relationNodesCache.Get(edge.Relation, true).list.Add(edge.To);
                        }
                    }
                }
            }

            return relationNodes;
        }

        /// <summary>
        /// Returns every node reachable from this one by repeatedly following each visited node's
        /// default query target relations, this node included. The set is rebuilt only when the
        /// graph version has changed.
        /// </summary>
        public NodeCache GetNodeCache_Query()
        {
            if (m_queryNodesCache.cachedVersionNumber != Graph.StructureVersionNumber)
            {
                using var nodeSet = Buffers.SpawnSet<LogicEntityGraphNode>();

                // Depth-first collection where the visited set stops cycles; for example, A→B→A
                // adds each node once.
                void Collect(LogicEntityGraphNode node)
                {
                    if (nodeSet.Contains(node))
                    {
                        return;
                    }

                    nodeSet.Add(node);

                    var defaultList = node.CategorySetting.Relations.Relation_DefaultQueryTarget;
                    for (int i = 0; i < defaultList.Count; i++)
                    {
                        var nodes = node.GetNodeCache_Relation(defaultList[i])?.list;
                        if (nodes != null)
                        {
                            for (int j = 0; j < nodes.Count; j++)
                            {
                                Collect(nodes[j]);
                            }
                        }
                    }
                }

                Collect(this);

                // Reset and stamp come after the walk, and the collected set replaces the old
                // list.
                m_queryNodesCache.Reset();
                m_queryNodesCache.cachedVersionNumber = Graph.StructureVersionNumber;
                m_queryNodesCache.list.AddRange(nodeSet);
            }

            return m_queryNodesCache;
        }

        /// <summary>
        /// Event counterpart of GetNodeCache_Query, following default event target relations
        /// instead.
        /// </summary>
        public NodeCache GetNodeCache_Event()
        {
            if (m_eventNodesCache.cachedVersionNumber != Graph.StructureVersionNumber)
            {
                using var nodeSet = Buffers.SpawnSet<LogicEntityGraphNode>();

                void Collect(LogicEntityGraphNode node)
                {
                    if (nodeSet.Contains(node))
                    {
                        return;
                    }

                    nodeSet.Add(node);

                    var defaultList = node.CategorySetting.Relations.Relation_DefaultEventTarget;
                    for (int i = 0; i < defaultList.Count; i++)
                    {
                        var nodes = node.GetNodeCache_Relation(defaultList[i])?.list;
                        if (nodes != null)
                        {
                            for (int j = 0; j < nodes.Count; j++)
                            {
                                Collect(nodes[j]);
                            }
                        }
                    }
                }

                Collect(this);

                m_eventNodesCache.Reset();
                m_eventNodesCache.cachedVersionNumber = Graph.StructureVersionNumber;
                m_eventNodesCache.list.AddRange(nodeSet);
            }

            return m_eventNodesCache;
        }

        /// <summary>
        /// Single-entity lookup: throws for group relations and returns the first related entity,
        /// or null when there is none.
        /// </summary>
        public ILogicEntity GetEntity(LogicRelationSetting relationSetting)
        {
            if (relationSetting.IsGroup)
            {
                throw new Exception("Relation " + relationSetting.Key + " is a group relation");
            }

            var nodeCache = GetNodeCache_Relation(relationSetting);
            if (nodeCache == null)
            {
                return null;
            }

            // When the relation has several targets, only the first in the cached list is
            // returned.
            return nodeCache.list.TryGetFirst()?.Entity;
        }

        /// <summary>
        /// Group lookup with no IsGroup check. The returned list belongs to the cache and is
        /// emptied by the cache's next Reset.
        /// </summary>
        public IReadOnlyList<ILogicEntity> GetEntityGroup(LogicRelationSetting relationSetting)
        {
            return GetNodeCache_Relation(relationSetting)?.Entities;
        }

        /// <summary>
        /// Components of Entity, initialized on the first ExecuteOperation after spawn or after a
        /// component reset.
        /// </summary>
        private readonly ComponentCollection m_components = new();
        private bool m_componentsInitialized = false;
        /// <summary>
        /// One map per operation type, from CacheKey to the components that returned true on their
        /// first run for that key. A null value means none did, and the value is
        /// m_components.components itself when all did.
        /// </summary>
        private readonly Dictionary<string, List<ILogicComponent>> m_queryListDict = new();
        private readonly Dictionary<string, List<ILogicComponent>> m_eventListDict = new();
        private readonly Dictionary<string, List<ILogicComponent>> m_actionListDict = new();

        /// <summary>
        /// Shared by all nodes; it holds the partial lists built in ExecuteOperation.
        /// </summary>
        private static readonly FastPool<List<ILogicComponent>> ListPool = new();

        /// <summary>
        /// Null entries are the no-component marks and have no list to return.
        /// </summary>
        private static void DespawnPoolList(List<ILogicComponent> list)
        {
            if (list is null)
            {
                return;
            }

            list.Clear();
            ListPool.Despawn(list);
        }

        /// <summary>
        /// Runs operation on this entity's components. The first call for an operation type and
        /// CacheKey runs every component and records which returned true; later calls run only
        /// those and ignore their return values. With 5 components of which 3 return true, a pooled
        /// list of those 3 is cached. With 0 the key caches null and later calls do nothing; with
        /// all 5 the shared component list itself is cached.
        /// </summary>
        public void ExecuteOperation(LogicOperation operation, LogNode_Entity logNode)
        {
            if (m_componentsInitialized == false)
            {
                m_componentsInitialized = true;
                m_components.Init(Entity);
            }

            var cacheListDict = TryGetCacheListDict(operation);
            var key = operation.CacheKey;
            if (cacheListDict.TryGetValue(key, out var list))
            {
                if (list == null)
                {
                    // A cached null means no component handled this key the first time, so nothing
                    // runs and nothing is logged.
                    return;
                }

                DoOperation(list, operation, logNode);
            }
            else
            {
                // Holds one flag per component, in component order, set to true when that
                // component returned true.
                using var removeIndices = Buffers.SpawnList<bool>();
                var components = m_components.components;
                DoOperation(components, removeIndices, out var successCount, operation, logNode);
                if (successCount == 0)
                {
                    list = null;
                }
                else if (successCount < components.Count)
                {
                    list = ListPool.Spawn();
                    for (var i = 0; i < components.Count; i++)
                    {
                        if (removeIndices[i] == true)
                        {
                            list.Add(components[i]);
                        }
                    }
                }
                else
                {
                    // Stored by reference, not copied, which is why ResetComponents skips this
                    // list when returning lists to the pool.
                    list = components;
                }

                cacheListDict[key] = list;
            }
        }

        /// <summary>
        /// Drops the component collection and every per-key list; the next ExecuteOperation
        /// reinitializes from Entity and runs all components again.
        /// </summary>
        public void SetComponentsDirty()
        {
            ResetComponents();
        }

        private void ResetComponents()
        {
            // Returns each cached list to the pool, except the shared component list and the null
            // marks.
            void ClearDict(Dictionary<string, List<ILogicComponent>> dict)
            {
                var comp = m_components.components;
                foreach (var list in dict.Values)
                {
                    if (list != comp)
                    {
                        DespawnPoolList(list);
                    }
                }

                dict.Clear();
            }

            ClearDict(m_queryListDict);
            ClearDict(m_eventListDict);
            ClearDict(m_actionListDict);
            // The dictionaries are cleared before m_components.Reset, so the reference check above
            // compares against the list the caches were built from.
            m_components.Reset();

            m_componentsInitialized = false;
        }

        private Dictionary<string, List<ILogicComponent>> TryGetCacheListDict(LogicOperation operation)
        {
            switch (operation.Type)
            {
                case LogicOperation.Types.Query:
                    return m_queryListDict;
                case LogicOperation.Types.Event:
                    return m_eventListDict;
                case LogicOperation.Types.Action:
                    return m_actionListDict;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs every component in the given list for the operation's type and ignores return
        /// values. When logging is on, each component gets a log sub-node tagged with its full type
        /// name. An exception is logged with entity and component and rethrown with its stack, so
        /// later components in the list do not run.
        /// </summary>
        private void DoOperation(List<ILogicComponent> components, LogicOperation operation, LogNode_Entity logNode)
        {
            {
                var type = operation.Type;  
                switch (type)
                {
                    case LogicOperation.Types.Query:
                    {
                        for (int i = 0; i < components.Count; i++)
                        {
                            var component = components[i];
                            LogNode_Component newNode;
                            {
                                var typeFullName = m_components.GetFullName(component);
                                newNode = logNode?.AddComponent(component, typeFullName);
                            }

                            var context = new OnQueryContext(Entity, component, operation, newNode);
                            try
                            {
                                component.OnQuery(context);
                            }
                            catch
                            {
                                UnityEngine.Debug.LogError(string.Format("Error in [{0}] [{1}]", Entity, component));
                                throw;
                            }
                        }

                        break;
                    }
                    case LogicOperation.Types.Event:
                    {
                        for (int i = 0; i < components.Count; i++)
                        {
                            var component = components[i];
                            LogNode_Component newNode;
                            {
                                var typeFullName = m_components.GetFullName(component);
                                newNode = logNode?.AddComponent(component, typeFullName);
                            }

                            var context = new OnEventContext(Entity, component, operation, newNode);
                            try
                            {
                                component.OnEvent(context);
                            }
                            catch
                            {
                                UnityEngine.Debug.LogError(string.Format("Error in [{0}] [{1}]", Entity, component));
                                throw;
                            }
                        }

                        break;
                    }
                    case LogicOperation.Types.Action:
                    {
                        for (int i = 0; i < components.Count; i++)
                        {
                            var component = components[i];
                            LogNode_Component newNode;
                            {
                                var typeFullName = m_components.GetFullName(component);
                                newNode = logNode?.AddComponent(component, typeFullName);
                            }

                            var context = new OnActionContext(Entity, component, operation, newNode);
                            try
                            {
                                component.OnAction(context);
                            }
                            catch
                            {
                                UnityEngine.Debug.LogError(string.Format("Error in [{0}] [{1}]", Entity, component));
                                throw;
                            }
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// First-run variant with the same dispatch, but each return value is appended to
        /// removeIndices and counted in successCount. A false result also marks a removal on the
        /// component's log node.
        /// </summary>
        private void DoOperation(List<ILogicComponent> components, List<bool> removeIndices, out int successCount,
            LogicOperation operation, LogNode_Entity logNode)
        {
            successCount = 0;

            {
                var type = operation.Type;  
                switch (type)
                {
                    case LogicOperation.Types.Query:
                    {
                        for (int i = 0; i < components.Count; i++)
                        {
                            var component = components[i];
                            LogNode_Component newNode;
                            {
                                var typeFullName = m_components.GetFullName(component);
                                newNode = logNode?.AddComponent(component, typeFullName);
                            }

                            var context = new OnQueryContext(Entity, component, operation, newNode);
                            bool success;
                            try
                            {
                                success = component.OnQuery(context);
                            }
                            catch
                            {
                                UnityEngine.Debug.LogError(string.Format("Error in [{0}] [{1}]", Entity, component));
                                throw;
                            }

                            removeIndices.Add(success);
                            successCount += success ? 1 : 0;
                            if (!success)
                            {
                                // Logs that this component will be left out of the cached list for
                                // this key.
                                newNode?.AddRemoval();
                            }
                        }

                        break;
                    }
                    case LogicOperation.Types.Event:
                    {
                        for (int i = 0; i < components.Count; i++)
                        {
                            var component = components[i];
                            LogNode_Component newNode;
                            {
                                var typeFullName = m_components.GetFullName(component);
                                newNode = logNode?.AddComponent(component, typeFullName);
                            }

                            var context = new OnEventContext(Entity, component, operation, newNode);
                            bool success;
                            try
                            {
                                success = component.OnEvent(context);
                            }
                            catch
                            {
                                UnityEngine.Debug.LogError(string.Format("Error in [{0}] [{1}]", Entity, component));
                                throw;
                            }

                            removeIndices.Add(success);
                            successCount += success ? 1 : 0;
                            if (!success)
                            {
                                newNode?.AddRemoval();
                            }
                        }

                        break;
                    }
                    case LogicOperation.Types.Action:
                    {
                        for (int i = 0; i < components.Count; i++)
                        {
                            var component = components[i];
                            LogNode_Component newNode;
                            {
                                var typeFullName = m_components.GetFullName(component);
                                newNode = logNode?.AddComponent(component, typeFullName);
                            }

                            var context = new OnActionContext(Entity, component, operation, newNode);
                            bool success;
                            try
                            {
                                success = component.OnAction(context);
                            }
                            catch
                            {
                                UnityEngine.Debug.LogError(string.Format("Error in [{0}] [{1}]", Entity, component));
                                throw;
                            }

                            removeIndices.Add(success);
                            successCount += success ? 1 : 0;
                            if (!success)
                            {
                                newNode?.AddRemoval();
                            }
                        }

                        break;
                    }
                }
            }
        }
    }
}
