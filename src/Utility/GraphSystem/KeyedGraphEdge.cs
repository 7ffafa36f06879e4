/*
 * A pooled directed edge between two nodes of a KeyedBaseGraph; the graph links it into the nodes'
 * edge lists after Init.
 */
using Utility.PoolSystem;

namespace Utility.GraphSystem
{
    public class KeyedGraphEdge<TKey> : PoolItem
    {
        public KeyedGraphNode<TKey> From { get; private set; }

        public KeyedGraphNode<TKey> To { get; private set; }

        public void Init(KeyedBaseGraph<TKey> graph, KeyedGraphNode<TKey> from, KeyedGraphNode<TKey> to)
        {
            From = from;
            To = to;
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            // Dropping the ends lets a reused edge start out unlinked.
            From = null;
            To = null;
        }
    }
}
