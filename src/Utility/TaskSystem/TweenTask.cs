using System;

namespace Utility.TaskSystem
{
    /// <summary>
    /// A task that moves a value by total over the tween's duration. Each step hands
    /// ApplyDeltaValue the change of progress (0 to 1) in that step, which the subclass scales by
    /// total.
    /// </summary>
    public abstract class TweenTask<T> : Task
    {
        protected T total;
        private TweenParam m_tween;
        private float m_time;
        private float m_progress;

        protected void Init(T total, TweenParam tween)
        {
            this.total = total;
            m_tween = tween;
            m_time = 0;
            m_progress = 0;
        }

        protected abstract void ApplyDeltaValue(float dy);

        protected override bool OnTick(float dt)
        {
            m_time += dt;
            var progress = m_tween.duration <= 0 ? 1 : Math.Min(1f, m_time / m_tween.duration);
            ApplyDeltaValue(progress - m_progress);
            m_progress = progress;
            return progress >= 1;
        }
    }
}
