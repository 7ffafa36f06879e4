/*
 * Pooled operation for an event: it holds the action contexts attached to the event, runs them and
 * merges the tasks they return into one result task. Order matters here. AddAction registers
 * contexts, ExecuteActions runs them in insertion order and keeps each non-null task, and
 * GetResultTask then yields null, the lone task or a parallel composite. Despawn warns when tasks
 * were produced but never taken as a result, then clears actions, tasks and the cached result.
 */
using System;
using System.Collections.Generic;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Debug = UnityEngine.Debug;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public class LogicEventOperation : LogicOperation
    {
        private static readonly FastPool<LogicEventOperation> Pool = new() {};

        private readonly List<Task>          m_tasks   = new();
        private readonly List<ActionContext> m_actions = new();
        private          Task                m_resultTask;


        public override Types Type => Types.Event;

        public LogicEventSetting EventSetting => (LogicEventSetting)FieldSetting;
        public int TaskCount => m_tasks.Count;

        public static LogicEventOperation Spawn(ILogicEntity invoker, LogicEventSetting eventSetting)
        {
            var operation = Pool.Spawn();
            operation.Init(invoker, eventSetting);
            return operation;
        }

        public override void Despawn()
        {
            Pool.Despawn(this);
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            // Logged before the base reset, since Key depends on FieldSetting, which the base
            // clears.
            if (m_tasks.Count > 0 && m_resultTask == null) Debug.LogWarning("Event contains unused task: " + Key);
            base.OnDespawn(context);
            m_actions.Clear();
            m_tasks.Clear();
            m_resultTask = null;
        }

        public void ExecuteActions()
        {
            // The action list is kept after running, so a second call executes every action again
            // and appends its tasks as well.
            for (int i = 0; i < m_actions.Count; i++)
            {
                var task = m_actions[i].Execute();
                if (task != null) m_tasks.Add(task);
            }
        }

        public void AddAction(ActionContext actionContext)
        {
            m_actions.Add(actionContext);
        }

        public Task GetResultTask()
        {
            // The result is built on the first non-empty call, and tasks appended later by
            // ExecuteActions are not part of an already built result, so actions must run first.
            if (m_resultTask == null)
            {
                if (m_tasks.Count == 0)
                {
                    m_resultTask = null;
                }
                else if (m_tasks.Count == 1)
                {
                    m_resultTask = m_tasks[0];
                }
                else
                {
                    m_resultTask = Tasks.Composite.Parallel(m_tasks);
                }

                LogNode?.Footer.AppendLine($"Task count: {m_tasks.Count}");
            }

            return m_resultTask;
        }

        public override string ToString() => Key;
    }
}
