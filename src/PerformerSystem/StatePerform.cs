/*
 * A perform driven by outside enter, per-frame update and exit calls, tracking elapsed time and a
 * remaining life value.
 */
namespace Utility.GameSystem.PerformerSystem
{
    public class StatePerform : Perform
    {
        // ================================ FUNCTION ================================

        public new void OnEnter(float lifeTime)
        {
            LifeCountdown = lifeTime;
            Time          = 0;
            InternalEnter();
        }

        public void OnExit()
        {
            InternalExit();
        }

        /// <summary>
        /// Time grows from the 0 set in OnEnter and drives the time points; LifeCountdown only
        /// decreases here and can go below zero, with no action taken by this class.
        /// </summary>
        public void OnUpdate(float dt)
        {
            Time += dt;

            LifeCountdown -= dt;

            InternalUpdate(Time);
        }


        // ================================ PROPERTY ================================

        public float LifeCountdown { get; set; }
        public float Time { get; private set; }
    }
}
