/*
 * Query-specific effector context, spawned from the pool once per matching effector component. It
 * keeps the OnQueryContext and the component key so QueryReturnNode can add its result under that
 * component. It fills the base data table from the query's entity, invoker and parameters, and
 * despawning clears both fields.
 */
using Utility.PoolSystem;

namespace Utility.GameSystem.LogicFramework.Effector
{
    public class LogicEffectorContext_OnQuery : LogicEffectorContext
    {
        // context

        public OnQueryContext OnQueryContext { get; private set; }
        public string EffectorComponent { get; private set; }

        public static LogicEffectorContext_OnQuery Spawn(OnQueryContext onQueryContext, string effectorComponent)
        {
            var result = SimplePools.Spawn<LogicEffectorContext_OnQuery>();
            result.OnQueryContext = onQueryContext;
            result.Init(onQueryContext.CurrentEntity, onQueryContext.InvokerEntity, onQueryContext.Parameters);
            result.EffectorComponent = effectorComponent;
            onQueryContext.LogNode?.AddEffector(result);

            return result;
        }

        // pooling

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            OnQueryContext = default;
            EffectorComponent = null;
        }
    }
}
