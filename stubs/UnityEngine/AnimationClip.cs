// Stand-in for UnityEngine.AnimationClip (Unity engine host): an animation asset with a length, no curves.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;

        public float length
        {
            get => m_Length;
            set => m_Length = value;
        }
    }
}
