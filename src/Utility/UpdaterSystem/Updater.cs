using System.Collections.Generic;

namespace Utility.UpdaterSystem
{
    /// <summary>
    /// Steps targets by the time given to Update. The time is used as given: a caller that wants
    /// its target's time scale applies it before (as the targets here do), so it is never applied
    /// twice.
    /// </summary>
    public class Updater
    {
        private readonly HashSet<IUpdatable> m_started = new HashSet<IUpdatable>();
        private float m_dt;

        public TimeData TimeData { get; } = new TimeData();

        public void Update(float dt)
        {
            m_dt = dt;
        }

        public void UpdateTarget(IUpdatable target)
        {
            Step(target, m_dt);
        }

        /// <summary>
        /// Every target gets OnStart again on its next step.
        /// </summary>
        public void ResetTime()
        {
            m_dt = 0;
            m_started.Clear();
        }

        internal void Step(IUpdatable target, float dt)
        {
            var context = new UpdateContext(this, dt);
            if (m_started.Add(target)) target.OnStart(context);
            if (!target.KeepUpdate) return;

            target.OnUpdate(context);
        }
    }
}
