/*
 * Wraps a performer and one of its performs in a readonly struct that offers chained calls for
 * filling the perform's target list. Every method returns the same value, and since the struct
 * holds a reference to the perform, all calls in a chain change that one list. With a null perform
 * the target calls do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
    public readonly struct PerformContext
    {
        // ================================ FUNCTION ================================

        public PerformContext(Performer performer, Perform perform)
        {
            m_performer = performer;
            m_perform = perform;
        }

        /// <summary>
        /// Clearing first lets a caller replace targets rather than add to those left from earlier
        /// calls.
        /// </summary>
        public PerformContext ClearTargets()
        {
            m_perform?.TargetList.Clear();
            return this;
        }

        public PerformContext AddTargets(PosRef t0)
        {
            m_perform?.TargetList.Add(t0);
            return this;
        }

        public PerformContext AddTargets(PosRef t0, PosRef t1)
        {
            m_perform?.TargetList.Add(t0, t1);
            return this;
        }

        public PerformContext AddTargets(PosRef t0, PosRef t1, PosRef t2)
        {
            m_perform?.TargetList.Add(t0, t1, t2);
            return this;
        }

        public PerformContext AddTargets(PosRef t0, PosRef t1, PosRef t2, PosRef t3)
        {
            m_perform?.TargetList.Add(t0, t1, t2, t3);
            return this;
        }

        public PerformContext AddTargets(params PosRef[] targets)
        {
            m_perform?.TargetList.AddRangeOrNull(targets);
            return this;
        }

        public PerformContext AddTargets(IEnumerable<PosRef> targets)
        {
            m_perform?.TargetList.AddRangeOrNull(targets);
            return this;
        }

        public PerformContext SetAnimSpeed(float speed)
        {
            return this;
        }

        public PerformContext SetLength(float length)
        {
            return this;
        }

        public void Enter()
        {
        }


        // ================================ PROPERTY ================================

        private readonly Performer m_performer;
        private readonly Perform m_perform;
    }
}
