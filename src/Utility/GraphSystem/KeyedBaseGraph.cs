using System.Collections.Generic;
using System.Linq;
using Utility.PoolSystem;

namespace Utility.GraphSystem
{
    /// <summary>
    /// A directed graph of pooled nodes found by key, joined by pooled edges. Subclasses add
    /// nodes and edges through the Can/On pairs; every change calls OnStructureChanged.
    /// </summary>
    public class KeyedBaseGraph<TKey>
    {
        protected readonly IDictionary<TKey, KeyedGraphNode<TKey>> keyNodeDict =
            new Dictionary<TKey, KeyedGraphNode<TKey>>();

        protected virtual bool AllowSelfConnection => true;

        /// <summary>
        /// The node of the key, or null when there is none or it is not a T.
        /// </summary>
        public T GetNode<T>(TKey key) where T : KeyedGraphNode<TKey>
        {
            return keyNodeDict.TryGetValue(key, out var node) ? node as T : null;
        }

        protected virtual void OnStructureChanged()
        {
        }

        /// <summary>
        /// Removes and despawns every node with its edges.
        /// </summary>
        public virtual void Clear()
        {
            foreach (var node in keyNodeDict.Values.ToList()) OnRemoveNode(node);
        }

        protected bool CanAddNode(KeyedGraphNode<TKey> node)
        {
            return node != null && !keyNodeDict.ContainsKey(node.Key);
        }

        protected void OnAddNode(KeyedGraphNode<TKey> node)
        {
            keyNodeDict.Add(node.Key, node);
            OnStructureChanged();
        }

        /// <summary>
        /// Removes the edges from and to the node, then the node, which goes back to the pool.
        /// </summary>
        protected void OnRemoveNode(KeyedGraphNode<TKey> node)
        {
            for (var i = node.edgesOut.Count - 1; i >= 0; i--) OnRemoveEdge(node.edgesOut[i]);
            for (var i = node.edgesIn.Count - 1; i >= 0; i--) OnRemoveEdge(node.edgesIn[i]);
            keyNodeDict.Remove(node.Key);
            SimplePools.Despawn(node);
            OnStructureChanged();
        }

        /// <summary>
        /// An edge needs both ends in this graph, and two different ends unless self connection is
        /// allowed.
        /// </summary>
        protected bool CanAddEdge(KeyedGraphEdge<TKey> edge)
        {
            return edge.From != null && edge.To != null
                && edge.From.Graph == this && edge.To.Graph == this
                && (AllowSelfConnection || edge.From != edge.To);
        }

        protected void OnAddEdge(KeyedGraphEdge<TKey> edge)
        {
            edge.From.edgesOut.Add(edge);
            edge.To.edgesIn.Add(edge);
            OnStructureChanged();
        }

        protected void OnRemoveEdge(KeyedGraphEdge<TKey> edge)
        {
            edge.From.edgesOut.Remove(edge);
            edge.To.edgesIn.Remove(edge);
            SimplePools.Despawn(edge);
            OnStructureChanged();
        }
    }
}
