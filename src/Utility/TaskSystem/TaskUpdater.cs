using System;
using System.Collections;
using System.Collections.Generic;
using Utility.TaskSystem.Internal;
using Utility.UpdaterSystem;

namespace Utility.TaskSystem
{
    /// <summary>
    /// Steps the tasks added to it, in the order added, and drops each one once it has ended.
    /// </summary>
    public class TaskUpdater : IUpdatable
    {
        private readonly List<Task> m_tasks = new List<Task>();

        public void Add(Task task)
        {
            m_tasks.Add(task);
        }

        public Task AddNew(Func<IEnumerator> routine)
        {
            var task = Tasks.Routine(routine);
            Add(task);
            return task;
        }

        public void Clear()
        {
            m_tasks.Clear();
        }

        bool IUpdatable.KeepUpdate => true;
        float IUpdatable.TimeScale => 1;
        TimeData IUpdatable.TimeData => null;

        void IUpdatable.OnStart(UpdateContext context)
        {
        }

        void IUpdatable.OnUpdate(UpdateContext context)
        {
            // A copy, so a task that ends may add new tasks.
            foreach (var task in m_tasks.ToArray())
            {
                if (((ITaskInternal)task).Tick(context.dt)) m_tasks.Remove(task);
            }
        }
    }
}
