namespace Utility.TaskSystem.Internal
{
    public interface ITaskInternal
    {
        /// <summary>
        /// Stops the task without success; does nothing to a task that has ended.
        /// </summary>
        void Abort();

        /// <summary>
        /// Advances the task by dt; true once it has ended.
        /// </summary>
        bool Tick(float dt);
    }
}
