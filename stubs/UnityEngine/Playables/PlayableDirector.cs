// Stand-in for UnityEngine.Playables.PlayableDirector (Unity engine host): a timeline player's
// update mode and time, advanced by evaluating its graph; no timeline is played.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;

        public double time { get; set; }

        public PlayableGraph playableGraph => new PlayableGraph(this);
    }
}
