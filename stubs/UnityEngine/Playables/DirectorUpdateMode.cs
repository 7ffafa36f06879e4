// Stand-in for UnityEngine.Playables.DirectorUpdateMode (Unity engine host): how a director's time advances.
namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode
    {
        GameTime,
        Manual,
    }
}
