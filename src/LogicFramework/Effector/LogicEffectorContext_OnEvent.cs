/*
 * Event-specific effector context. Spawn takes an instance from the pool, keeps the
 * OnEventContext, and fills the base data table from the event's current entity, invoker and
 * parameters. It registers itself with the event's log node when one exists, and despawning drops
 * the event reference.
 */
using Utility.PoolSystem;

namespace Utility.GameSystem.LogicFramework.Effector
{
    public class LogicEffectorContext_OnEvent : LogicEffectorContext
    {
        // context

        public OnEventContext OnEventContext { get; private set; }

        public static LogicEffectorContext_OnEvent Spawn(OnEventContext onEventContext)
        {
            var result = SimplePools.Spawn<LogicEffectorContext_OnEvent>();
            result.OnEventContext = onEventContext;
            result.Init(onEventContext.CurrentEntity, onEventContext.InvokerEntity, onEventContext.Parameters);
            onEventContext.LogNode?.AddEffector(result);

            return result;
        }

        // pooling

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            OnEventContext = default;
        }
    }
}
