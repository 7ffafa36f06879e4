/*
 * Defines three logic object types, a property table component and a buff setting, then tests how
 * effectors built from settings react to events and queries. A buff has two parts, a property data
 * table and an effector. A unit takes a buff through its Buff component, and the unit's Hp query
 * then combines the table's entries with the default 50. Effector trees are either built in code
 * through small helpers that add nodes and fill their parameter objects, or loaded from the asset
 * the fixture writes. Results are read from the Healed totals that OnAction keeps.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Utility;
using Utility.DataStruct;
using Utility.ExpressionTree;
using Utility.GameSystem.LogicFramework;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Effector;
using Utility.GameSystem.LogicFramework.ExpressionTree;
using Utility.GeneralObject;
using Utility.MathParser;
using Utility.PoolSystem;
using Utility.SettingSystem;
using Xunit;

namespace GameSystem.Tests
{
    // A unit that holds a buff setting (stats and effector) and a runtime property table.
    [LogicDefinition("EUnit", "效果单位")]
    public class EUnit : LogicGeneralObject<EUnit>
    {
        /// <summary>
        /// Holding a buff setting makes its stats answer this unit's queries and its effector react
        /// to the unit's events; SetSetting with another setting replaces both.
        /// </summary>
        [Component] public C_LogicSettingLogic<EBuffSetting> Buff { get; } = new C_LogicSettingLogic<EBuffSetting>();
        /// <summary>
        /// Entries put in this table's Data change the unit's queries directly, with no buff
        /// involved.
        /// </summary>
        [Component] public ETable Table { get; } = new ETable();
        /// <summary>
        /// The sum of all Heal amounts this unit has taken.
        /// </summary>
        public double Healed;

        [PropertyEnum]
        public static class P
        {
            /// <summary>
            /// Atk takes one number parameter, which the query trees read as p0.
            /// </summary>
            [Number("攻击"), Param_Number(0, "倍数")] public const string Atk = "Atk";
            /// <summary>
            /// Hp answers 50 when nothing adds to it, and the expected values in the tests start
            /// from that.
            /// </summary>
            [NumberStandard("生命", true, 50)] public const string Hp = "Hp";
            [Bool("存活", true)] public const string Alive = "Alive";
            /// <summary>
            /// Side defaults to Blue, which picks the Blue case in the switch test.
            /// </summary>
            [Enum("阵营", typeof(TSide), TSide.Blue)] public const string Side = "Side";
        }

        [RelationEnum]
        public static class R
        {
            /// <summary>
            /// Partner and Allies both lead to EPet; the tests give Partner one pet and Allies two.
            /// </summary>
            [Standard("伙伴的", "伙伴", "EPet")] public const string Partner = "Partner";
            [Standard("盟友的", "盟友", "EPet", true)] public const string Allies = "Allies";
        }

        [EventEnum]
        public static class E
        {
            /// <summary>
            /// The damage is what the effector trees read as p0.
            /// </summary>
            [Event("受击"), Param_Number(0, "伤害")] public const string OnHit = "OnHit";
        }

        [ActionEnum]
        public static class A
        {
            [Action("治疗"), Param_Number(0, "量")] public const string Heal = "Heal";
        }

        protected override bool OnAction(OnActionContext context)
        {
            // Other action keys are not handled, and false is returned for them.
            if (context.LocalKey != A.Heal) return false;
            Healed += context.Parameters[0].AsDouble();
            return true;
        }
    }

    [LogicDefinition("EPet", "宠物")]
    public class EPet : LogicGeneralObject<EPet>
    {
        public double Healed;

        [ActionEnum]
        public static class A
        {
            [Action("治疗"), Param_Number(0, "量")] public const string Heal = "Heal";
        }

        protected override bool OnAction(OnActionContext context)
        {
            // Unlike EUnit, any action key counts as a heal, with parameter 0 as the amount.
            Healed += context.Parameters[0].AsDouble();
            return true;
        }
    }

    // A knight whose events spread to the units it leads.
    [LogicDefinition("EKnight", "骑士")]
    public class EKnight : LogicGeneralObject<EKnight>
    {
        [RelationEnum]
        public static class R
        {
            /// <summary>
            /// An event raised on a knight reaches each unit connected to it by this relation, as
            /// the control node test shows.
            /// </summary>
            [Standard("骑士的", "随从", "EUnit", true)] public const string Followers = "Followers";
        }
    }

    public class ETable : LogicGeneralObject.LogicBaseComponent
    {
        public readonly LogicPropertyDataTable Data = new LogicPropertyDataTable();

        /// <summary>
        /// Registering Data under "Data" is what lets the table's entries reach the unit's queries.
        /// </summary>
        protected override void OnCollectComponents(OnCollectComponentContext context) => context.Add(Data, "Data");
    }

    public class EBuffObject : SettingScriptableObject<EBuffSetting>
    {
        /// <summary>
        /// Both parts start empty, so a fresh buff adds no stats and holds no trees.
        /// </summary>
        public LogicPropertyDataTableSettingObject stats = new LogicPropertyDataTableSettingObject();
        public LogicEffectorSettingObject effector = new LogicEffectorSettingObject();
    }

    public class EBuffSetting : LogicSetting<EBuffObject>
    {
        /// <summary>
        /// Each part's setting is built here and joins the holder as "Stats" and "Effector".
        /// </summary>
        protected override void OnCollectComponents(OnCollectComponentContext context)
        {
            context.Add(SettingObject.stats.GetSetting(), "Stats");
            context.Add(SettingObject.effector.GetSetting(), "Effector");
        }
    }

    /// <summary>
    /// The assets a game ships: the logic center setting and a buff whose OnHit tree heals the
    /// partner for twice the damage.
    /// </summary>
    public class EffectorFixture
    {
        /// <summary>
        /// xUnit builds this once for the test class, before its tests run.
        /// </summary>
        public EffectorFixture()
        {
            // Init runs only after the asset is written, and the asset test then refers to it by
            // the name "Buff".
            TestAssets.NewLogicFolder();
            TestAssets.Write("Buff", """
                {"$type":"GameSystem.Tests.EBuffObject, GameSystem.Tests","effector":{"onEventSettings":[{"eventKey":"EUnit::OnHit",
                 "expressionTree":{"root":{"children":[{"nodeType":"DoAction","param":{"$type":"Utility.GameSystem.LogicFramework.ExpressionTree.DoActionNode+Setting, Utility.GameSystem",
                  "actionKey":"EPet::Heal","targetSetting":{"type":"Relation","relationKey":"EUnit::Partner"},
                  "paramDataSetting":{"returnSettings":[{"isExpression":true,"expression":{"expressionStr":"p0 * 2"}}]}}}]}}}]}}
                """);
            UtilityInitializer.Init();
        }
    }

    [Collection("Global")]
    public class EffectorTests : IClassFixture<EffectorFixture>
    {
        private static EUnit Spawn(EBuffObject buff = null)
        {
            // Units come from the pool; a null buff leaves the Buff component without a setting,
            // so its queries answer the defaults.
            var unit = SimplePools.Spawn<EUnit>();
            if (buff != null) unit.Buff.SetSetting(buff.GetSetting());
            return unit;
        }

        // Adds a node of type TNode under parent and gives its parameter object.
        private static TParam Add<TNode, TParam>(ExpTreeNodeSettingObject parent, out ExpTreeNodeSettingObject node) where TNode : ExpTreeNode
        {
            // After SetNodeType, param is cast to TParam; a TParam that does not match the node's
            // parameter object throws InvalidCastException.
            node = parent.AddNewChild().SetNodeType<TNode>();
            return (TParam)node.param;
        }

        private static void Exp(ReturnDataSetting setting, string expression)
        {
            // isExpression makes the value come from the expression text, which can read tree
            // variables such as p0 or dmg.
            setting.isExpression = true;
            setting.expression.ExpressionStr = expression;
        }

        /// <summary>
        /// With idVar null, it heals EUnit targets through EUnit::Heal; with idVar set, it heals
        /// EPet targets by the entity id held in that variable. The amount expression is the only
        /// parameter.
        /// </summary>
        private static void Heal(ExpTreeNodeSettingObject parent, SelectTargetSetting.Types target, string amount, string idVar = null)
        {
            var heal = Add<DoActionNode, DoActionNode.Setting>(parent, out _);
            heal.actionKey = idVar == null ? "EUnit::Heal" : "EPet::Heal";
            heal.targetSetting.type = target;
            heal.targetSetting.idVarName = idVar;
            heal.targetSetting.entityCategoryKey = "EPet";
            heal.paramDataSetting.returnSettings.Add(new ReturnDataSetting());
            Exp(heal.paramDataSetting.returnSettings[0], amount);
        }

        private static QueryPropertySetting Query(QueryPropertySetting setting, string property)
        {
            // Returns the same setting so the call can be nested inside a node add.
            setting.propertyComponent = new LogicPropertyComponent(property);
            return setting;
        }

        [Fact]
        public void OnEventTree_FromAsset_DoesActionOnSelectedTargetWithEvaluatedParams()
        {
            var hero = Spawn();
            var partner = SimplePools.Spawn<EPet>();
            // Loads the buff the fixture wrote, by its asset name.
            hero.Buff.SetSetting("Buff");
            LogicUtility.Connect(hero.Id, partner.Id, EUnit.R.Partner);

            // A damage of 5 runs the asset's tree, so the partner is healed 5 * 2 = 10.
            hero.LocalEvent(EUnit.E.OnHit).SetParams(5).Execute();
            Assert.Equal(10, partner.Healed);
            Assert.Equal(0, hero.Healed);
            // Without a partner the tree queues no action.
            var alone = Spawn();
            alone.Buff.SetSetting("Buff");
            // Only the absence of an exception is checked here.
            alone.LocalEvent(EUnit.E.OnHit).SetParams(5).Execute();
            // Nor with a relation that no category defines.
            var onEvent = new OnEventSetting { eventKey = "EUnit::OnHit" };
            // A new event setting's root already holds a child; clearing it makes the heal
            // children[0], which the next line indexes.
            onEvent.expressionTree.Root.children.Clear();
            Heal(onEvent.expressionTree.Root, SelectTargetSetting.Types.Relation, "1");
            ((DoActionNode.Setting)onEvent.expressionTree.Root.children[0].param).targetSetting.relationKey = "EUnit::Nope";
            var lost = ScriptableObject.CreateInstance<EBuffObject>();
            lost.effector.onEventSettings.Add(onEvent);
            var stray = Spawn(lost);
            // The unknown relation finds no target, so nothing is healed and no exception escapes.
            stray.LocalEvent(EUnit.E.OnHit).SetParams(5).Execute();
            Assert.Equal(0, stray.Healed);
        }

        [Fact]
        public void OnQueryTree_QueryReturnAddsExpressionToComponent()
        {
            var buff = ScriptableObject.CreateInstance<EBuffObject>();
            // A new query setting's root starts with a QueryReturnNode, whose return data is
            // filled here.
            var onQuery = new OnQuerySetting { propertyComponent = new LogicPropertyComponent("EUnit::Atk", "Base") };
            Exp(((QueryReturnNode.Setting)onQuery.expressionTree.Root.children[0].param).returnData, "p0 * 3 + 1");
            buff.effector.onQuerySettings.Add(onQuery);
            var unit = Spawn(buff);

            // With p0 = 2 the buff returns 2 * 3 + 1 = 7 into Atk's Base, while a unit without the
            // buff answers 0.
            Assert.Equal(7, unit.LocalQuery(EUnit.P.Atk).SetParams(2).ExecuteAsDouble());
            Assert.Equal(0, Spawn().LocalQuery(EUnit.P.Atk).SetParams(2).ExecuteAsDouble());
        }

        [Fact]
        public void ControlNodes_SetVarsGuardLoopSwitchAndPrint()
        {
            var onEvent = new OnEventSetting { eventKey = "EUnit::OnHit" };
            var root = onEvent.expressionTree.Root;
            root.children.Clear();
            // For an event damage of 5, dmg is 10.
            var dmg = Add<SetVar_ExpNode, SetVar_ExpNode.Setting>(root, out _);
            dmg.varName = "dmg";
            Exp(dmg.returnSetting, "p0 * 2");
            // hp reads this unit's Hp query, which is 50 because the buff has no stats.
            var hp = Add<SetVar_QueryNode, SetVar_QueryNode.Setting>(root, out _);
            hp.varName = "hp";
            Query(hp.querySetting, "EUnit::Hp");
            // 50 - 10 = 40 is above 30, so this guard lets the tree go on; Alive defaults to true
            // and passes as well.
            Add<Bool_ExpNode, Bool_ExpNode.Setting>(root, out _).expression.ExpressionStr = "hp - dmg > 30";
            Query(Add<Bool_QueryNode, Bool_QueryNode.Setting>(root, out _).querySetting, "EUnit::Alive");
            // Each ally is healed for dmg.
            var loop = Add<LoopIdGroupNode, LoopIdGroupNode.Setting>(root, out var loopNode);
            loop.targetSetting.type = SelectTargetSetting.Types.Relation;
            loop.targetSetting.relationKey = "EUnit::Allies";
            // Inside the loop, each ally's id sits in LoopIdGroupNode.IdVarName, which the
            // EntityId target reads.
            Heal(loopNode, SelectTargetSetting.Types.EntityId, "dmg", LoopIdGroupNode.IdVarName);
            // Side is Blue: its case heals self for 1, and the default case after it does not run.
            Query(Add<SwitchEnum_QueryNode, SwitchEnum_QueryNode.Setting>(root, out var switchNode).querySetting, "EUnit::Side");
            Add<SwitchEnumCase_QueryNode, SwitchEnumCase_QueryNode.Setting>(switchNode, out var blue).enumCode = (int)TSide.Blue;
            Heal(blue, SelectTargetSetting.Types.Self, "1");
            Add<SwitchEnumCase_QueryNode, SwitchEnumCase_QueryNode.Setting>(switchNode, out var other).type = SwitchEnumCase_QueryNode.Type.DefaultCase;
            Heal(other, SelectTargetSetting.Types.Self, "100");
            // Prints hp + dmg = 60, the only console output the test expects.
            Exp(Add<Print_ExpNode, Print_ExpNode.Setting>(root, out _).returnSetting, "hp + dmg");
            // A false guard stops the nodes after it.
            Add<Bool_ExpNode, Bool_ExpNode.Setting>(root, out _).expression.ExpressionStr = "dmg > 100";
            // The guard before this node is false, so it never runs and hero.Healed stays at the
            // Blue case's 1.
            Heal(root, SelectTargetSetting.Types.Self, "1000");
            var buff = ScriptableObject.CreateInstance<EBuffObject>();
            buff.effector.onEventSettings.Add(onEvent);
            // The whole tree passes validation, so the effector will run it.
            Assert.True(buff.effector.IsValid());

            var hero = Spawn(buff);
            var allies = new[] { SimplePools.Spawn<EPet>(), SimplePools.Spawn<EPet>() };
            // Two allies, each healed dmg = 10 by the loop.
            foreach (var ally in allies) LogicUtility.Connect(hero.Id, ally.Id, EUnit.R.Allies);
            // The event reaches the hero from a knight it follows.
            var knight = SimplePools.Spawn<EKnight>();
            LogicUtility.Connect(knight.Id, hero.Id, EKnight.R.Followers);
            // Console output is captured to read the Print node's text, and the original writer is
            // restored in finally so a failure cannot leave it redirected.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Raised through Event with the full "EUnit::OnHit" key, as EKnight declares no
                // OnHit of its own.
                knight.Event("EUnit::OnHit").SetParams(5).Execute();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal(new[] { 10.0, 10.0 }, Array.ConvertAll(allies, a => a.Healed));
            Assert.Equal(1, hero.Healed);
            Assert.Equal("60", output.ToString().Trim());
        }

        [Fact]
        public void PropertyDataTableSetting_SetMergeCloneAnswerHoldersQueries()
        {
            var stats = new LogicPropertyDataTableSettingObject();
            // The "EUnit::Hp" string and the ("EUnit", "Hp") pair name the same property.
            stats.SetBase("EUnit::Hp", 10);
            stats.Set(("EUnit", "Hp"), "Multiplier", 2);
            var more = new LogicPropertyDataTableSettingObject();
            more.SetBase(("EUnit", "Hp"), 5);
            // Merging adds more's Base 5 to the Base 10 here, giving 15.
            stats.Merge(more);
            var buff = ScriptableObject.CreateInstance<EBuffObject>();
            // The buff gets a clone of stats, with the merged values in it.
            buff.stats = (LogicPropertyDataTableSettingObject)((ICloneable)stats).Clone();

            // Base 50 + 10 + 5, times 2.
            var unit = Spawn(buff);
            Assert.Equal(130, unit.LocalQuery(EUnit.P.Hp).ExecuteAsDouble());
            // A buff swapped in answers in its place.
            unit.Buff.SetSetting(ScriptableObject.CreateInstance<EBuffObject>().GetSetting());
            Assert.Equal(50, unit.LocalQuery(EUnit.P.Hp).ExecuteAsDouble());
        }

        [Fact]
        public void PropertyDataTable_SetCombineRemoveAnswerQueriesAndRoundTripJson()
        {
            var unit = Spawn();
            var table = unit.Table.Data;
            double Hp() => unit.LocalQuery(EUnit.P.Hp).ExecuteAsDouble();
            Assert.Equal(50, Hp());
            // Set replaces a component's value, while Combine on the next line adds to it: Base 10
            // + 5 = 15.
            table.Set("EUnit::Hp", "Base", 10);
            Assert.Equal(60, Hp());
            table.Combine("EUnit::Hp", "Base", 5);
            table.Set(new LogicPropertyComponent("EUnit::Hp", "Multiplier"), 2);
            // The Multiplier applies after Base adds to the default: (50 + 15) * 2 = 130.
            Assert.Equal(130, Hp());
            table.Remove("EUnit::Hp", "Multiplier");
            // Removing the Multiplier leaves 50 + 15 = 65.
            Assert.Equal(65, Hp());

            // The table serializes under a dataTable key, property first and then component, and
            // it reads back with Base still 15.
            var json = JsonConvert.SerializeObject(table);
            Assert.StartsWith("{\"dataTable\":{\"EUnit::Hp\":{\"Base\":", json);
            Assert.Equal(15, JsonConvert.DeserializeObject<LogicPropertyDataTable>(json).Get("EUnit::Hp", "Base").AsDouble());
        }
        [Fact]
        public void MathExpression_PrecedenceComparisonsVariablesAndBadText()
        {
            var id = Guid.NewGuid();
            // p0 is a number, id0 a Guid and id that Guid's text, so comparisons across types can
            // be checked.
            var table = new DataTable { ["p0"] = 4, ["id0"] = id, ["id"] = id.ToString() };
            Data Eval(string text) => new MathExpression { ExpressionStr = text }.Evaluate(table);
            // p0 / 8 = 0.5, so the bracket is 3.5; times 2 and over 2 that is 3.5 again, and 1 -
            // 3.5 = -2.5. This shows * and / bind tighter than -.
            Assert.Equal(-2.5, Eval("1 - 2 * (3 + p0 / 8) / 2").AsDouble());
            // The two unary minuses cancel to 4, and 4 times -1 is -4.
            Assert.Equal(-4, Eval("--p0 * -1").AsDouble());
            Assert.True(Eval("p0 >= 4").AsBool());
            // 8 < 8 is false.
            Assert.False(Eval("p0 * 2 < 8").AsBool());
            // A Guid equals its own text.
            Assert.True(Eval("id0 == id").AsBool());
            Assert.True(Eval("id0 != p0").AsBool());
            Assert.Equal(id, Eval("id0").AsGuid());
            // An unknown name evaluates to null rather than failing.
            Assert.True(Eval("missing").IsNull);
            // IsValid rejects each of these: null, blank text, a dangling operator, an open
            // bracket, two values side by side, an unknown symbol and a malformed number.
            foreach (var bad in new[] { null, " ", "1 +", "(1", "2 3", "p0 $ 1", "1..2" })
            {
                Assert.False(new MathExpression { ExpressionStr = bad }.IsValid());
            }
        }

        [Fact]
        public void EffectorSetting_SkipsInvalidTreesAndRejectsRepeatedKeys()
        {
            var onEvent = new OnEventSetting { eventKey = "EUnit::OnHit" };
            // A new event setting is not valid as it stands.
            Assert.False(onEvent.IsValid());
            Heal(onEvent.expressionTree.Root, SelectTargetSetting.Types.Self, "1");
            // Removing the child the setting starts with leaves only the heal, and the tree
            // becomes valid.
            onEvent.expressionTree.Root.children.RemoveAt(0);
            Assert.True(onEvent.IsValid());
            // A node type that nothing defines makes the tree invalid again.
            onEvent.expressionTree.Root.AddNewChild().nodeType = "Nope";
            Assert.False(onEvent.IsValid());
            var buff = ScriptableObject.CreateInstance<EBuffObject>();
            buff.effector.onEventSettings.Add(onEvent);
            var hero = Spawn(buff);
            // The invalid tree is skipped as a whole, so even the heal before the bad node does
            // not happen.
            hero.LocalEvent(EUnit.E.OnHit).SetParams(1).Execute();
            Assert.Equal(0, hero.Healed);

            // Without the bad node the tree is valid again, and listing the same setting twice
            // repeats its event key.
            onEvent.expressionTree.Root.children.RemoveAt(1);
            buff.effector.onEventSettings.Add(onEvent);
            // Building the effector setting with true reports the repeat as an Exception that
            // names the key.
            var e = Assert.Throws<Exception>(() => buff.effector.GetSetting(true));
            Assert.Equal("repeated event key: EUnit::OnHit", e.Message);
        }

        [Fact]
        public void PropertyDataTableSetting_TypeCheckedSetAndMergeOfKnownEntriesOnly()
        {
            var stats = new LogicPropertyDataTableSettingObject();
            // Hp is a Number property, so a text value is refused with this exact message.
            var e = Assert.Throws<Exception>(() => stats.SetBase("EUnit::Hp", "ten"));
            Assert.Equal("DataType mismatched, required [Number] but is [Text]", e.Message);
            var other = new LogicPropertyDataTableSettingObject();
            // An entry for a property that no definition declares.
            other.dataList.Add(new LogicPropertyDataTableSettingObject.PerProperty("EUnit::Nope"));
            other.SetBase("EUnit::Hp", 3);
            other.Set("EUnit::Alive", "Base", Data.Null);
            // Each merge adds Hp's Base 3, giving 6 in all, while the unknown property and the
            // null Alive entry are not copied.
            stats.Merge(other);
            stats.Merge(other);
            Assert.Equal(new[] { "EUnit::Hp" }, stats.dataList.ConvertAll(p => p.property));
            Assert.Equal(6, stats.GetPropertyComponent("EUnit::Hp", "Base").AsDouble());
            // other still holds those entries and fails IsValid, yet building it keeps only the Hp
            // entry.
            Assert.False(other.IsValid());
            Assert.Single(other.GetSetting(true).PropertyDataDict);
            // A component listed twice keeps its last entry.
            other.dataList[0].list.Add(new LogicPropertyDataTableSettingObject.ComponentDataPair("Base", 4));
            // Base 3 from SetBase comes first and the added 4 second, so 4 is read.
            Assert.Equal(4, other.GetSetting(true).PropertyDataDict["EUnit::Hp"]["Base"].AsDouble());
        }
    }
}
