// Stand-in for UnityEngine.AudioClip (Unity engine host): a sound asset with a length, no samples.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        public float length
        {
            get => m_Length;
            set => m_Length = value;
        }
    }
}
