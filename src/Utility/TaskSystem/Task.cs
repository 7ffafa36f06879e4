using Utility.Events;
using Utility.PoolSystem;
using Utility.TaskSystem.Internal;

namespace Utility.TaskSystem
{
    public enum TaskStates
    {
        Running,
        Success,
        Aborted,
    }

    /// <summary>
    /// A piece of work that runs over steps until it succeeds or is aborted. A task is stepped by
    /// a TaskUpdater, by a composite that holds it, or by a routine that yields it.
    /// </summary>
    public abstract class Task : ITaskInternal, IPoolItem
    {
        public TaskStates State { get; private set; }
        public bool IsEnded => State != TaskStates.Running;

        /// <summary>
        /// Raised when the task ends by succeeding, not when it is aborted.
        /// </summary>
        public EventX E_OnSuccess { get; } = new EventX();

        /// <summary>
        /// Advances the work by dt; true when it is complete.
        /// </summary>
        protected abstract bool OnTick(float dt);

        protected virtual void OnAbort()
        {
        }

        bool ITaskInternal.Tick(float dt)
        {
            if (IsEnded) return true;
            if (!OnTick(dt)) return false;

            State = TaskStates.Success;
            E_OnSuccess.Invoke();
            return true;
        }

        void ITaskInternal.Abort()
        {
            if (IsEnded) return;
            State = TaskStates.Aborted;
            OnAbort();
        }

        protected virtual void OnSpawn(PoolEventContext context)
        {
            State = TaskStates.Running;
        }

        protected virtual void OnDespawn(PoolEventContext context)
        {
            E_OnSuccess.Clear();
        }

        void IPoolItem.OnSpawn(PoolEventContext context) => OnSpawn(context);
        void IPoolItem.OnDespawn(PoolEventContext context) => OnDespawn(context);

        public override string ToString() => $"{GetType().Name}({State})";
    }
}
