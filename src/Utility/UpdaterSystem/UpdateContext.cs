namespace Utility.UpdaterSystem
{
    /// <summary>
    /// One step of an Updater, handed to the targets it steps.
    /// </summary>
    public class UpdateContext
    {
        private readonly Updater m_updater;

        /// <summary>
        /// The time of this step.
        /// </summary>
        public float dt { get; }

        public UpdateContext(Updater updater, float dt)
        {
            m_updater = updater;
            this.dt = dt;
        }

        /// <summary>
        /// Steps a nested target, such as a task updater, by this step's time times its own time
        /// scale.
        /// </summary>
        public void Update(IUpdatable child)
        {
            m_updater.Step(child, dt * child.TimeScale);
        }
    }
}
