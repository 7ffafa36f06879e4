// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine host): the playback point of an animator
// state, set by whoever plays the state.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        /// <summary>
        /// Time in loops of the state's length: 1.5 is half way through the second loop.
        /// </summary>
        public float normalizedTime { get; set; }
    }
}
