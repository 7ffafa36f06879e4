/*
 * Expression-tree node types that read and write an effector context's data table. Action nodes
 * print or store an evaluated value, or store a property query result. QueryReturnNode instead
 * adds a value to the running query under the context's effector component. Bool nodes turn an
 * expression or a query into a condition. Control nodes run a child once per target id, or pick
 * the first enum case child whose code matches a queried value. Each node keeps the Setting passed
 * to Init and casts the context to the effector type it needs.
 */
using System;
using UnityEngine;
using Utility.DataStruct;
using Utility.ExpressionTree;
using Utility.GameSystem.LogicFramework.Effector;
using Object = UnityEngine.Object;

namespace Utility.GameSystem.LogicFramework.ExpressionTree
{
    /// <summary>
    /// 打印表达式
    /// </summary>
    [LogicExpTreeNode_Action("Print_Exp", "打印表达式", typeof(Setting))]
    [Tags(new[] { "LogicStandard" })]
    public class Print_ExpNode : ActionNode
    {
        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            // Works under any effector context, event or query, since it needs only the shared
            // data table.
            var effectorContext = (LogicEffectorContext)context;

            var value = setting.returnSetting.Evaluate(effectorContext.DataTable);
            UnityEngine.Debug.Log(value);
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            // as yields null for a param of another type; only SwitchEnumCase_Query substitutes a
            // default Setting.
            setting = param as Setting;
        }

        // setting

        public class Setting : IValidatable
        {
            public Data.Types dataType = Data.Types.Int;
            public ReturnDataSetting returnSetting = new ReturnDataSetting();

            bool IValidatable.IsValid()
            {
                return returnSetting.Validate();
            }
        }
    }

    /// <summary>
    /// 查询返回
    /// </summary>
    [LogicExpTreeNode_Action("QueryReturn", "查询返回", typeof(Setting))]
    [Tags(new[] { "LogicQuery" })]
    public class QueryReturnNode : ActionNode
    {
        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            // Needs a query context: inside an event tree this cast throws InvalidCastException.
            var queryContext = (LogicEffectorContext_OnQuery)context;
            var onQueryContext = queryContext.OnQueryContext;

            // Evaluated against the query context's table, so the expression can use query
            // parameters such as p0 and p1.
            var data = setting.returnData.Evaluate(queryContext.DataTable);
            // Uses the component key the context was spawned for, so each of several component
            // trees run by one query adds under its own key.
            onQueryContext.TryAdd(queryContext.EffectorComponent, data);
            context.Logger?.AppendLine($"Add {queryContext.EffectorComponent}: {data}");
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            setting = param as Setting;
        }

        // setting

        public class Setting : IValidatable
        {
            public ReturnDataSetting returnData = new ReturnDataSetting();

            bool IValidatable.IsValid()
            {
                return returnData.IsValid();
            }
        }
    }

    /// <summary>
    /// 设置变量/表达式
    /// </summary>
    [LogicExpTreeNode_Action("SetVar_Exp", "设置变量/表达式", typeof(Setting))]
    [Tags(new[] { "LogicStandard" })]
    public class SetVar_ExpNode : ActionNode
    {
        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            // Writes the value under varName, so later nodes in the same tree run can read it by
            // that name, as ReturnDataSetting expressions do.
            var effectorContext = (LogicEffectorContext)context;

            var data = setting.returnSetting.Evaluate(effectorContext.DataTable);
            effectorContext.DataTable[setting.varName] = data;
            context.Logger?.AppendLine($"Var: {setting.varName}  Data: {data}");
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            setting = param as Setting;
        }

        // setting

        public class Setting : IValidatable
        {
            /// <summary>
            /// Defaults to "var"; SetVar_Query has no default and requires a non-blank name.
            /// </summary>
            public string varName = "var";
            public ReturnDataSetting returnSetting = new ReturnDataSetting();

            bool IValidatable.IsValid()
            {
                return returnSetting.Validate();
            }
        }
    }

    /// <summary>
    /// 设置变量/查询
    /// </summary>
    [LogicExpTreeNode_Action("SetVar_Query", "设置变量/查询", typeof(Setting))]
    [Tags(new[] { "LogicStandard" })]
    public class SetVar_QueryNode : ActionNode
    {
        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            // Query casts the context itself, so this node also needs an effector context.
            var data = setting.querySetting.Query(context);
            var effectorContext = (LogicEffectorContext)context;
            effectorContext.DataTable[setting.varName] = data;
            context.Logger?.AppendLine($"Set var [{setting.varName}]: {data}");
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            setting = param as Setting;
        }

        // setting

        public class Setting : IValidatable
        {
            public string varName;
            public QueryPropertySetting querySetting = new QueryPropertySetting();

            bool IValidatable.IsValid()
            {
                return varName.NotNullOrWhiteSpace() && querySetting.Validate();
            }
        }
    }

    /// <summary>
    /// 判断表达式
    /// </summary>
    [LogicExpTreeNode("Bool_Exp", "表达式", typeof(Setting))]
    [Tags(new[] { "LogicStandard" })]
    public class Bool_ExpNode : BoolNode
    {
        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            var effectorContext = (LogicEffectorContext)context;

            // AsBool converts the expression result; unlike Bool_Query, no fallback argument is
            // passed.
            var data = setting.expression.Evaluate(effectorContext.DataTable);
            Value = data.AsBool();

            if (context.Logger != null)
            {
                context.Logger.AppendLine($"Expression: {setting.expression.ExpressionStr}");
                context.Logger.AppendLine($"Data: {data}");
            }
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            setting = param as Setting;
        }

        // setting

        public class Setting : IValidatable
        {
            public MathParser.MathExpression expression = new MathParser.MathExpression();

            bool IValidatable.IsValid()
            {
                return expression.IsValid();
            }
        }
    }

    /// <summary>
    /// 判断查询
    /// </summary>
    [LogicExpTreeNode("Bool_Query", "查询", typeof(Setting))]
    [Tags(new[] { "LogicStandard" })]
    public class Bool_QueryNode : BoolNode
    {
        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            // The query runs against the target chosen in the setting, so the condition can test
            // another entity's property.
            Data data = setting.querySetting.Query(context);
            var effectorContext = (LogicEffectorContext)context;
            Value = data.AsBool(false);

            if (context.Logger != null)
            {
                context.Logger.AppendLine($"Data: {data}");
            }
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            setting = param as Setting;
        }

        // setting

        public class Setting : IValidatable
        {
            public QueryPropertySetting querySetting = new QueryPropertySetting();

            bool IValidatable.IsValid()
            {
                return querySetting.Validate();
            }
        }
    }

    /// <summary>
    /// 循环Id组
    /// </summary>
    [LogicExpTreeNode_Control("LoopIdGroup", "循环Id组", typeof(Setting))]
    [Tags(new[] { "LogicStandard" })]
    public class LoopIdGroupNode : ActionNode
    {
        // Loop variable name: each child run sees the current target id under "id" in the data
        // table.
        public const string IdVarName = "id";

        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            var effectorContext = (LogicEffectorContext)context;

            var dataTable = effectorContext.DataTable;
            // Only the first child is run, and it runs once per target.
            var actionNode = (ActionNode) GetChild(0);
            // Pooled list, released when OnExecute returns.
            using var list = Buffers.SpawnList<Guid>();
            // The return value is ignored: single and group targets alike are read from the list,
            // which Self, Relation and EntityId also fill.
            setting.targetSetting.GetTargetEntityId(effectorContext.EntityId, dataTable, list);
            for (int i = 0, count = list.Count; i < count; i++)
            {
                var entityId = list[i];
                // Skips default ids. For example, a relation with no related entity adds a default
                // id to the list, and the child is not run for it.
                if (entityId != default)
                {
                    dataTable[IdVarName] = entityId;
                    actionNode.Execute(context);
                }
            }

            // Removes the loop variable after the last iteration, so nodes after the loop do not
            // see the final id; an "id" variable that existed before the loop is removed too.
            dataTable.Remove(IdVarName);
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            setting = param as Setting;
        }

        // setting

        public class Setting : IValidatable
        {
            public SelectTargetSetting targetSetting = new SelectTargetSetting();

            bool IValidatable.IsValid()
            {
                return ((IValidatable)targetSetting).IsValid();
            }
        }
    }

    /// <summary>
    /// 枚举分支节点
    /// </summary>
    [LogicExpTreeNode_Control("SwitchEnumCase_Query", "分支节点", typeof(Setting))]
    [Tags(new[] { "LogicStandard" })]
    public class SwitchEnumCase_QueryNode : ExpTreeNode
    {
        public enum Type
        {
            [InspectorName("枚举")]
            EnumCase,
            [InspectorName("默认")]
            DefaultCase
        }

        // Tests one case against the queried value: EnumCase compares codes and DefaultCase always
        // matches. A default case placed before other cases therefore takes every value.
        public bool ConditionPass(Data enumData)
        {
            switch (setting.type)
            {
                case Type.EnumCase:
                    var data = enumData.AsEnumCode();
                    return setting.enumCode == data;
                case Type.DefaultCase:
                    return true;
            }

            return false;
        }

        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            // Runs only its first child, which must be an ActionNode.
            var child = (ActionNode)GetChild(0);
            child.Execute(context);
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            base.Init(param);
            // A missing or mistyped param falls back to a new Setting, that is, an EnumCase with
            // code 0.
            setting = param as Setting ?? new Setting();
        }

        // setting

        public class Setting : IValidatable
        {
            public Type type;
            public int enumCode;

            bool IValidatable.IsValid()
            {
                return true;
            }
        }
    }

    /// <summary>
    /// 枚举分支Key节点
    /// </summary>
    [LogicExpTreeNode_Control("SwitchEnum_Query", "枚举分支组", typeof(Setting))]
    [Tags(new[] { "LogicStandard" })]
    public class SwitchEnum_QueryNode : ActionNode
    {
        // execute

        protected override void OnExecute(ExpTreeContext context)
        {
            // The queried value is passed unconverted to each case, which converts it with
            // AsEnumCode.
            var data = setting.querySetting.Query(context);
            data.AsEnumCode();
            // Children are checked in order, and only the first passing case runs; if none
            // matches, nothing runs. Every child must be a SwitchEnumCase_QueryNode, or the cast
            // throws.
            for (int i = 0; i < ChildCount; i++)
            {
                var node = (SwitchEnumCase_QueryNode)GetChild(i);
                if (node.ConditionPass(data))
                {
                    node.Execute(context);
                    return;
                }
            }
        }

        // init

        private Setting setting;

        public override void Init(object param)
        {
            base.Init(param);
            setting = param as Setting;
        }

        // setting

        public class Setting : IValidatable
        {
            public QueryPropertySetting querySetting = new QueryPropertySetting();

            bool IValidatable.IsValid()
            {
                return querySetting.Validate();
            }
        }
    }
}
