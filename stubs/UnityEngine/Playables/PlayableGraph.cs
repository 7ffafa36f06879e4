// Stand-in for UnityEngine.Playables.PlayableGraph (Unity engine host): the graph of a director.
namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        private readonly PlayableDirector m_director;

        internal PlayableGraph(PlayableDirector director) => m_director = director;

        public bool IsValid() => m_director;

        /// <summary>
        /// Advances the director's time by deltaTime.
        /// </summary>
        public void Evaluate(float deltaTime) => m_director.time += deltaTime;
    }
}
