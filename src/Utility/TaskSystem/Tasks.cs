using System;
using System.Collections;
using System.Collections.Generic;
using Utility.TaskSystem.Internal;

namespace Utility.TaskSystem
{
    public static class Tasks
    {
        /// <summary>
        /// A task that succeeds once the given time has passed in its steps.
        /// </summary>
        public static Task WaitTime(float time)
        {
            return new WaitTimeTask { duration = time };
        }

        /// <summary>
        /// A task that runs a routine. The routine may yield a task (waits for it, stepping it),
        /// another routine (runs it to its end first) or anything else (waits one step).
        /// </summary>
        public static Task Routine(Func<IEnumerator> routine)
        {
            return new RoutineTask(routine());
        }

        public static class Composite
        {
            public static ParallelTask Parallel()
            {
                return new ParallelTask();
            }

            public static ParallelTask Parallel(IEnumerable<Task> tasks)
            {
                var parallel = new ParallelTask();
                parallel.tasks.AddRange(tasks);
                return parallel;
            }
        }

        private class WaitTimeTask : Task
        {
            public float duration;
            private float m_time;

            protected override bool OnTick(float dt)
            {
                m_time += dt;
                return m_time >= duration;
            }
        }

        private class RoutineTask : Task
        {
            private readonly Stack<IEnumerator> m_routines = new Stack<IEnumerator>();
            private Task m_waiting;

            public RoutineTask(IEnumerator routine)
            {
                m_routines.Push(routine);
            }

            protected override bool OnTick(float dt)
            {
                if (m_waiting != null)
                {
                    if (!((ITaskInternal)m_waiting).Tick(dt)) return false;
                    m_waiting = null;
                }

                while (m_routines.Count > 0)
                {
                    var routine = m_routines.Peek();
                    if (!routine.MoveNext())
                    {
                        m_routines.Pop();
                        continue;
                    }

                    switch (routine.Current)
                    {
                        case Task task:
                            // A yielded task begins in this step, with none of its time.
                            if (((ITaskInternal)task).Tick(0)) continue;
                            m_waiting = task;
                            return false;
                        case IEnumerator nested:
                            m_routines.Push(nested);
                            continue;
                        default:
                            return false;
                    }
                }

                return true;
            }

            protected override void OnAbort()
            {
                if (m_waiting != null) ((ITaskInternal)m_waiting).Abort();
            }
        }
    }

    /// <summary>
    /// Steps all its tasks together and succeeds when every one of them has ended.
    /// </summary>
    public class ParallelTask : Task
    {
        internal readonly List<Task> tasks = new List<Task>();

        public Task AddNew(Func<IEnumerator> routine)
        {
            var task = Tasks.Routine(routine);
            tasks.Add(task);
            return task;
        }

        protected override bool OnTick(float dt)
        {
            bool allEnded = true;
            foreach (var task in tasks.ToArray())
            {
                allEnded &= ((ITaskInternal)task).Tick(dt);
            }

            return allEnded;
        }

        protected override void OnAbort()
        {
            foreach (var task in tasks) ((ITaskInternal)task).Abort();
        }
    }
}
