using UnityEngine;

namespace Utility
{
    /// <summary>
    /// A script that works on the ParticleSystem of its own GameObject.
    /// </summary>
    public abstract class ParticleScript : MonoBehaviour
    {
        private ParticleSystem m_particle;

        public ParticleSystem Particle
        {
            get
            {
                if (!m_particle) m_particle = GetComponent<ParticleSystem>();
                return m_particle;
            }
        }
    }
}
