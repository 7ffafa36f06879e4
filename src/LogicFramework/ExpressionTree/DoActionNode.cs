/*
 * Runs as an expression-tree action node inside an event context. It builds a parameter list from
 * its setting, logs the target, action key and parameters when a logger is present, then resolves
 * one or several target entities. For each target it queues an action with those parameters on the
 * event context. Init must run first to store the Setting, and OnExecute reads the data table and
 * source entity id from the context cast to LogicEffectorContext_OnEvent.
 */
using System;
using Utility.DataStruct;
using Utility.ExpressionTree;
using Utility.GameSystem.LogicFramework.Effector;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.ExpressionTree
{
    /// <summary>
    /// Registers the node under the key "DoAction", with Setting as the type of its parameter
    /// object.
    /// </summary>
    [LogicExpTreeNode_Action("DoAction", "执行", typeof(Setting))]
    [Tags("LogicEvent")]
    public class DoActionNode : ActionNode
    {
        public class Setting : IValidatable
        {
            bool IValidatable.IsValid()
            {
                // Valid only when both sub-settings validate, actionKey has non-whitespace text,
                // and an action with that key is found by a lookup that passes false instead of
                // asserting.
                return targetSetting.Validate() && paramDataSetting.Validate() && actionKey.NotNullOrWhiteSpace() && LogicSettingCenter.GetAction(actionKey, false) != null;
            }

            public string actionKey;
            public SelectTargetSetting targetSetting = new SelectTargetSetting();
            public ParamDataSetting paramDataSetting = new ParamDataSetting();
        }

        private Setting setting;

        protected override void OnExecute(ExpTreeContext context)
        {
            // A direct cast, so running this node under any other context type throws
            // InvalidCastException.
            var effectorContext = (LogicEffectorContext_OnEvent)context;

            //---
            var onEventContext = effectorContext.OnEventContext;
            var dataTable = effectorContext.DataTable;

            //---
            using (var dataList = Buffers.SpawnList<Data>())
            {
                //build params
                setting.paramDataSetting.GetParamDataList(dataTable, dataList);

                //---
                //record
                if (context.Logger != null)
                {
                    context.Logger.AppendLine($"Target: {setting.targetSetting}");
                    context.Logger.AppendLine("Action: " + setting.actionKey);

                    // Pairs each declared action parameter with dataList by index, as far as both
                    // go.
                    var paramSettings = LogicSettingCenter.GetAction(setting.actionKey).ParamSettings;

                    for (int index = 0; index < paramSettings.Count && index < dataList.Count; index++)
                    {
                        var paramSetting = paramSettings[index];
                        var data = dataList[index];

                        context.Logger.AppendLine($"Param {paramSetting.ShowName}: {data}");
                    }
                }

                //apply
                var targetSetting = setting.targetSetting;

                // A group setting fills a pooled id list and queues one action per id, handing the
                // same dataList to every action; a single setting returns one id directly.
                if (targetSetting.IsGroup())
                {
                    using (var targetIds = Buffers.SpawnList<Guid>())
                    {
                        targetSetting.GetTargetEntityId(effectorContext.EntityId, dataTable, targetIds);

                        foreach (var targetId in targetIds)
                        {
                            // Group members are fetched with true as the second argument, while
                            // the single target below uses false and is checked for null.
                            var target = LogicCenter.GetEntity(targetId, true);
                            onEventContext.AddAction(LogicCenter.Action(target, setting.actionKey).SetParams(dataList));
                        }
                    }
                }
                else
                {
                    var entityId = targetSetting.GetTargetEntityId(effectorContext.EntityId, dataTable, null);
                    var target = LogicCenter.GetEntity(entityId, false);
                    // Actions are only queued on the event context, not run here; a missing target
                    // queues none.
                    if (target != null)
                    {
                        onEventContext.AddAction(LogicCenter.Action(target, setting.actionKey).SetParams(dataList));
                    }
                }
            }
        }

        public override void Init(object param)
        {
            // An "as" cast: a param of any other type leaves setting null.
            setting = param as Setting;
        }
    }
}
