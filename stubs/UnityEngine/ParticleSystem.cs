// Stand-in for UnityEngine.ParticleSystem (Unity engine host): the main module's values, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private readonly Values m_values = new Values();

        public MainModule main => new MainModule(m_values);

        internal class Values
        {
            public float startSpeedMultiplier = 1;
            public float gravityModifierMultiplier = 1;
            public float simulationSpeed = 1;
        }

        /// <summary>
        /// A view of the system's values: setting one writes through to the system, as in Unity.
        /// </summary>
        public struct MainModule
        {
            private readonly Values m_values;

            internal MainModule(Values values) => m_values = values;

            public float startSpeedMultiplier
            {
                get => m_values.startSpeedMultiplier;
                set => m_values.startSpeedMultiplier = value;
            }

            public float gravityModifierMultiplier
            {
                get => m_values.gravityModifierMultiplier;
                set => m_values.gravityModifierMultiplier = value;
            }

            public float simulationSpeed
            {
                get => m_values.simulationSpeed;
                set => m_values.simulationSpeed = value;
            }
        }
    }
}
