// Stand-in for UnityEngine.Audio.AudioMixerGroup (Unity engine host): a mixer output, state only.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
