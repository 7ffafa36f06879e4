/*
 * Pooled operation that collects the tasks started while an action runs and hands them back as one
 * task. Spawn takes an instance from the shared pool and binds the invoker and setting. Callers
 * add tasks with AddTask, then GetResultTask merges them, and from then on AddTask throws. Despawn
 * resets the state for reuse and warns when tasks were gathered but no result was ever taken.
 */
using System;
using System.Collections.Generic;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Debug = UnityEngine.Debug;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public class LogicActionOperation : LogicOperation
    {
        private static readonly FastPool<LogicActionOperation> Pool = new() {};

        private readonly List<Task> m_tasks = new();
        private          Task       m_resultTask;


        public override Types Type => Types.Action;

        public LogicActionSetting ActionSetting => (LogicActionSetting)FieldSetting;
        public int TaskCount => m_tasks.Count;

        public static LogicActionOperation Spawn(ILogicEntity invoker, LogicActionSetting setting)
        {
            var operation = Pool.Spawn();
            operation.Init(invoker, setting);
            return operation;
        }

        public override void Despawn()
        {
            Pool.Despawn(this);
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            // The warning is written before base.OnDespawn because Key reads FieldSetting, which
            // the base reset sets to null.
            if (m_tasks.Count > 0 && m_resultTask == null) Debug.LogWarning("Action contains unused task: " + Key);
            base.OnDespawn(context);
            m_tasks.Clear();
            m_resultTask = null;
        }

        public Task GetResultTask()
        {
            // Once built, the result is cached and later calls return the same object.
            if (m_resultTask == null)
            {
                if (m_tasks.Count == 0)
                {
                    // With no tasks the cached result stays null, so nothing is latched: AddTask
                    // still accepts tasks and the next call builds the result again.
                    m_resultTask = null;
                }
                else if (m_tasks.Count == 1)
                {
                    m_resultTask = m_tasks[0];
                }
                else
                {
                    // The composite copies the tasks, so the list may be cleared on despawn; AddTask
                    // still refuses a task once the result is taken.
                    m_resultTask = Tasks.Composite.Parallel(m_tasks);
                }

                LogNode?.Footer.AppendLine($"Task count: {m_tasks.Count}");
            }

            return m_resultTask;
        }

        public void AddTask(Task task)
        {
            // Null tasks are ignored rather than stored.
            if (task is null) return;
            if (m_resultTask is not null)
                throw new Exception("Cannot add task after result task is taken");
            m_tasks.Add(task);
        }

        public override string ToString() => Key;
    }
}
