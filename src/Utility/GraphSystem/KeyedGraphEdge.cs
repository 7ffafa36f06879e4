using Utility.PoolSystem;

namespace Utility.GraphSystem
{
    public class KeyedGraphEdge<TKey> : PoolItem
    {
        public KeyedBaseGraph<TKey> Graph { get; private set; }

        public KeyedGraphNode<TKey> From { get; private set; }

        public KeyedGraphNode<TKey> To { get; private set; }

        public void Init(KeyedBaseGraph<TKey> graph, KeyedGraphNode<TKey> from, KeyedGraphNode<TKey> to)
        {
            Graph = graph;
            From = from;
            To = to;
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Graph = null;
            From = null;
            To = null;
        }
    }
}
