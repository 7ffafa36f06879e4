namespace Utility.UpdaterSystem
{
    /// <summary>
    /// Something stepped by an Updater or by an UpdateContext: OnStart once, then OnUpdate each
    /// step while KeepUpdate holds.
    /// </summary>
    public interface IUpdatable
    {
        bool KeepUpdate { get; }
        float TimeScale { get; }

        /// <summary>
        /// The target's own clock; null when it keeps none.
        /// </summary>
        TimeData TimeData { get; }

        void OnStart(UpdateContext context);
        void OnUpdate(UpdateContext context);
    }
}
