/*
 * Evaluates a configured property query from inside an expression tree. Query evaluates the
 * parameter settings against the running context's data table and resolves a single target entity
 * from the target setting. It then queries that entity's property component through LogicCenter
 * with those parameters and returns the result. When a logger is attached, it logs the target, the
 * property and the parameters.
 */
using System;
using Utility.DataStruct;
using Utility.ExpressionTree;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Effector
{
    public class QueryPropertySetting : IValidatable
    {
        public LogicPropertyComponent propertyComponent;
        public SelectTargetSetting targetSetting = new SelectTargetSetting();
        public ParamDataSetting paramData = new ParamDataSetting();

        bool IValidatable.IsValid()
        {
            return ((IValidatable)paramData).IsValid() && propertyComponent.Exist() && ((IValidatable)targetSetting).IsValid();
        }

        public Data Query(ExpTreeContext context)
        {
            // The cast requires a LogicEffectorContext; any other ExpTreeContext makes it throw
            // InvalidCastException.
            var effectorContext = (LogicEffectorContext)context;
            DataTable dataTable = effectorContext.DataTable;

            // Pooled list, released by using after the query and the logging finish.
            using var paramList = Buffers.SpawnList<Data>();
            paramData.GetParamDataList(dataTable, paramList);

            if (targetSetting.IsGroup())
            {
                throw new NotImplementedException();
            }

            // Passing null skips collecting a list; only the returned id is used, resolved
            // relative to the effector's own entity.
            var entityId = targetSetting.GetTargetEntityId(effectorContext.EntityId, dataTable, null);
            var entity = LogicCenter.GetEntity(entityId);
            var queryContext = LogicCenter.Query(entity, propertyComponent);
            queryContext = queryContext.SetParams(paramList);

            var result = queryContext.Execute();

            if (context.Logger != null)
            {
                context.Logger.AppendLine($"target: {targetSetting}");
                context.Logger.AppendLine("property: " + propertyComponent.GetFullKey());
                var paramSettings = propertyComponent.GetPropertySetting().ParamSettings;
                // Logging pairs the property's parameter definitions with the configured
                // parameters, as far as both go.
                for (int i = 0; i < paramSettings.Count && i < paramList.Count; i++)
                {
                    var paramSetting = paramSettings[i];
                    var data = paramList[i];
                    context.Logger.AppendLine($"Param {paramSetting.ShowName}: {data}");
                }
            }

            return result;
        }
    }
}
