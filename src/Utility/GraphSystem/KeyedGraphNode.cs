/*
 * A pooled node of a KeyedBaseGraph with its key and the edges leaving and entering it, which the
 * graph adds in OnAddEdge and removes in OnRemoveEdge.
 */
using System.Collections.Generic;
using Utility.PoolSystem;

namespace Utility.GraphSystem
{
    public class KeyedGraphNode<TKey> : PoolItem
    {
        /// <summary>
        /// KeyedBaseGraph writes these lists directly; outside readers get only EdgesOut.
        /// </summary>
        protected internal readonly List<KeyedGraphEdge<TKey>> edgesOut = new List<KeyedGraphEdge<TKey>>();
        protected internal readonly List<KeyedGraphEdge<TKey>> edgesIn = new List<KeyedGraphEdge<TKey>>();

        public KeyedBaseGraph<TKey> Graph { get; private set; }

        public TKey Key { get; private set; }

        public IReadOnlyList<KeyedGraphEdge<TKey>> EdgesOut => edgesOut;

        public void Init(KeyedBaseGraph<TKey> graph, TKey key)
        {
            Graph = graph;
            Key = key;
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            // Emptying everything means a respawned node holds no edges from its last use.
            edgesOut.Clear();
            edgesIn.Clear();
            Graph = null;
            Key = default;
        }
    }
}
