/*
 * Builds a minimal status setup and drives it through the status system: SStatus is the status
 * kind, SStatusSetting ties assets to the SStatus category, SStatusGroup spawns pooled statuses by
 * setting key, and SHero owns a group whose schema its definer adds when the category's enums
 * load. The fixture writes four status assets before calling UtilityInitializer.Init. Both SStatus
 * and SHero append event keys to the hero's Heard list, which tests clear and compare to check
 * event order.
 */
using System;
using System.Collections.Generic;
using Utility.GeneralObject;
using Utility;
using Utility.GameSystem.LogicFramework;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.GameSystem.StatusSystem;
using Utility.PoolSystem;
using Xunit;

namespace GameSystem.Tests
{
    // The game's status kind, its setting asset type, and an owner category whose definer adds
    // the status group's schema.
    [LogicDefinition("SStatus", "状态")]
    public class SStatus : BaseStatus<SStatusSetting>
    {
        // Tells its owner the events it raises.
        protected override bool OnEvent(OnEventContext context)
        {
            // Records only keys starting with SStatus::, and does nothing when the status has no
            // group or the group's owner is not an SHero.
            if (context.Key.StartsWith("SStatus::")) (StatusGroup?.Obj as SHero)?.Heard.Add(context.Key);
            return false;
        }
    }

    public class SStatusSetting : BaseStatusSetting
    {
        /// <summary>
        /// Uses the same category key as the LogicDefinition attribute and SHeroDefiner's
        /// SetupCategory call.
        /// </summary>
        protected override string CategoryKey => "SStatus";
    }

    public class SStatusObject : BaseStatusSettingObject<SStatusSetting>
    {
    }

    public class SStatusGroup : C_BaseStatusGroup<SStatus>
    {
        protected override BaseStatus SpawnStatus(string key)
        {
            // Takes an instance from the pool and binds it to the asset of that key, such as
            // Poison or Shield.
            var status = SimplePools.Spawn<SStatus>();
            status.SettingLogic.SetSetting(key);
            return status;
        }
    }

    [LogicDefinition("SHero", "英雄"), CustomDefiner(typeof(SHeroDefiner))]
    public class SHero : LogicGeneralObject<SHero>
    {
        [Component] public SStatusGroup Statuses { get; } = new SStatusGroup();
        public readonly List<string> Heard = new List<string>();

        [PropertyEnum]
        public static class P
        {
            /// <summary>
            /// Without statuses Atk reads 10; the Shield's ExtraAdded 5 brings it to 15.
            /// </summary>
            [NumberStandard("攻击", true, 10)] public const string Atk = "Atk";
        }

        [EventEnum]
        public static class E
        {
            [Event("受击")] public const string OnHit = "OnHit";
        }

        // Records the status group's events and the events of its statuses.
        protected override bool OnEvent(OnEventContext context)
        {
            if (context.Key.StartsWith("SHero::StatusGroup")) Heard.Add(context.Key);
            return false;
        }
    }

    public class SHeroDefiner : BaseCustomDefiner
    {
        /// <summary>
        /// Adds the status group's schema to the SHero category, naming SStatus as the status
        /// category and SStatusSetting as its setting type.
        /// </summary>
        public override void OnEnumsLoaded(LogicCategorySettingObject category) =>
            C_BaseStatusGroup.SetupCategory(category, "SStatus", typeof(SStatusSetting));
    }

    /// <summary>
    /// The assets: Poison stacks layers from one source and keeps other sources apart; Shield
    /// adds 5 attack to its owner and loses a layer on each hit; Mark is overridden by a new one;
    /// Brand merges other sources, takes the incoming source, and removes itself on its first tick.
    /// </summary>
    public class StatusFixture
    {
        /// <summary>
        /// xUnit builds this once for StatusTests; the assets are written before
        /// UtilityInitializer.Init so that Init finds them.
        /// </summary>
        public StatusFixture()
        {
            TestAssets.NewLogicFolder();
            TestAssets.Write("Poison", """
                {"$type":"GameSystem.Tests.SStatusObject, GameSystem.Tests","order":2,"statusType":"Negative","statusMergeType":"AdvanceMerge",
                 "differentSourceMergeType":"Distinct","lifeTimeMergeType":"TakeMax","layerMergeType":"Add","valueMergeType_0":"Add"}
                """);
            // Order 1 sorts Shield ahead of Poison's order 2; Floor rounding turns a layer of 2.7
            // into 2, and each OnHit adds -1 layer to the Shield itself.
            TestAssets.Write("Shield", """
                {"$type":"GameSystem.Tests.SStatusObject, GameSystem.Tests","order":1,"statusType":"Positive","layerRoundingType":"Floor",
                 "stats":{"dataList":[{"property":"SHero::Atk","list":[{"component":"ExtraAdded","data":{"type":"Number","number":5}}]}]},
                 "effector":{"onEventSettings":[{"eventKey":"SHero::OnHit","expressionTree":{"root":{"children":[{"nodeType":"DoAction",
                  "param":{"$type":"Utility.GameSystem.LogicFramework.ExpressionTree.DoActionNode+Setting, Utility.GameSystem",
                   "actionKey":"SStatus::AddLayer","targetSetting":{"type":"Self"},
                   "paramDataSetting":{"returnSettings":[{"data":{"type":"Number","number":-1}}]}}}]}}}]}}
                """);
            TestAssets.Write("Mark", """{"$type":"GameSystem.Tests.SStatusObject, GameSystem.Tests","statusMergeType":"AlwaysOverride"}""");
            TestAssets.Write("Brand", """
                {"$type":"GameSystem.Tests.SStatusObject, GameSystem.Tests","statusMergeType":"AdvanceMerge","differentSourceMergeType":"Merge",
                 "sourceIdMergeType":"Override","effector":{"onEventSettings":[{"eventKey":"SStatus::OnLifeUpdate","expressionTree":{"root":{"children":[
                  {"nodeType":"DoAction","param":{"$type":"Utility.GameSystem.LogicFramework.ExpressionTree.DoActionNode+Setting, Utility.GameSystem",
                   "actionKey":"SStatus::RemoveSelf","targetSetting":{"type":"Self"}}}]}}}]}}
                """);
            UtilityInitializer.Init();
        }
    }

    [Collection("Global")]
    public class StatusTests : IClassFixture<StatusFixture>
    {
        private static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid();

        [Fact]
        public void Add_MergesTicksAndRemoves()
        {
            var hero = SimplePools.Spawn<SHero>();
            var group = hero.Statuses;
            // Arguments after the source are lifetime, layer and first value; merging (2,1,3) with
            // (5,2,4) adds layers to 3, takes the larger lifetime 5 and adds values to 7.
            var poison = group.Add("Poison", A, 2, 1, 3);
            Assert.Same(poison, group.Add("Poison", A, 5, 2, 4));
            Assert.Equal((3.0, 5.0, 7.0), (poison.Layer, poison.LifeTime, poison.Value_0));
            // Shield sets no merge fields, and a second add, even from source A, returns the
            // existing status with layer 1, lifetime 9 and source B unchanged.
            var shield = group.Add("Shield", B, 9);
            Assert.Same(shield, group.Add("Shield", A, 1, 4));
            Assert.Equal((1.0, 9.0, B), (shield.Layer, shield.LifeTime, shield.SourceId.Value));
            // Poison keeps other sources apart (Distinct), so B gets a status of its own.
            var other = group.Add("Poison", B, 1);
            // Kept sorted by the settings' order: the Shield goes before the Poisons.
            Assert.Equal(new BaseStatus[] { shield, poison, other }, ToList(group));

            hero.Heard.Clear();
            // The id is taken before ticking since other leaves the group and LogicCenter during
            // the tick.
            var otherId = other.Id;
            // A 1.5 tick: other's lifetime of 1 runs out and it is removed, poison drops from 5 to
            // 3.5, and Heard gets one OnLifeUpdate per status, three, then OnLifeTimeUp, OnRemove
            // and the group's removal event.
            group.UpdateLifeTime(1.5);
            Assert.Equal((2, 3.5), (group.Count, poison.LifeTime));
            Assert.Null(LogicCenter.GetEntity(otherId));
            Assert.Equal(new[] { "SStatus::OnLifeUpdate", "SStatus::OnLifeUpdate", "SStatus::OnLifeUpdate", "SStatus::OnLifeTimeUp",
                "SStatus::OnRemove", "SHero::StatusGroup_OnRemoveStatus" }, hero.Heard);

            group.Add("Poison", B, 1);
            // With a source, RemoveByKey removes only B's Poison; without one it removes the
            // Poison of any source.
            group.RemoveByKey("Poison", B);
            Assert.Equal(2, group.Count);
            group.RemoveBySource(A);
            Assert.Equal(new BaseStatus[] { shield }, ToList(group));
            group.RemoveById(shield.Id);
            Assert.Equal(0, group.Count);
            group.Add("Poison", A, 1);
            group.RemoveByKey("Poison");
            Assert.Equal(0, group.Count);
        }

        [Fact]
        public void GroupAndStatusLogic_QueriesAndActions()
        {
            var hero = SimplePools.Spawn<SHero>();
            var foe = SimplePools.Spawn<SHero>();
            hero.LocalAction("StatusGroup_AddStatus_Self").SetParams("Shield", 5, 2, 0, 0, 0, 0).Execute();
            // ApplyStatus_Standard takes the target id, key, lifetime, layer and four values, and
            // records the acting hero as source; the copy below keeps lifetime 4, layer 2, Value_0
            // 1 and Value_3 4.
            hero.LocalAction("StatusGroup_ApplyStatus_Standard").SetParams(foe.Id, "Poison", 4, 2, 1, 2, 3, 4).Execute();
            Assert.Equal(1, hero.LocalQuery("StatusGroup_Count_Positive").ExecuteAsDouble());
            Assert.Equal(0, hero.LocalQuery("StatusGroup_Count_Negative").ExecuteAsDouble());
            Assert.Equal(1, foe.LocalQuery("StatusGroup_Count_Setting").SetParams("Poison").ExecuteAsDouble());
            var ids = new List<Guid>();
            foe.LocalQuery("StatusGroup_IdGroup_Negative").Execute().AsGuidArray(ids);
            var poison = Assert.Single(ids);
            Assert.Equal(hero.Id, LogicCenter.GetEntity<SStatus>(poison).SourceId.Value);

            // The copy gets source A, and Poison's Distinct rule keeps it apart from the
            // hero-sourced one, so Poison counts 2.
            foe.LocalAction("StatusGroup_DuplicateStatus").SetParams(poison, A).Execute();
            var mark = foe.Statuses.Add("Mark", A);
            Assert.Equal(2, foe.LocalQuery("StatusGroup_Count_Setting").SetParams("Poison").ExecuteAsDouble());
            ids.Clear();
            foe.LocalQuery("StatusGroup_IdGroup_Setting").SetParams("Poison").Execute().AsGuidArray(ids);
            var duplicate = LogicCenter.GetEntity<SStatus>(ids[1]);
            Assert.Equal((A, 4.0, 2.0, 1.0, 4.0),
                (duplicate.SourceId.Value, duplicate.LifeTime, duplicate.Layer, duplicate.Value_0, duplicate.Value_3));

            Assert.Equal(2, duplicate.LocalQuery("Layer").ExecuteAsDouble());
            Assert.True(duplicate.LocalQuery("IsNegative").ExecuteAsBool());
            Assert.Equal(foe.Id, duplicate.LocalQuery("OwnerId").Execute().AsGuid());
            duplicate.LocalAction("AddLayer").SetParams(3).Execute();
            Assert.Equal(5, duplicate.Layer);
            duplicate.LocalAction("RemoveSelf").Execute();
            foe.LocalAction("StatusGroup_RemoveStatus_ById").SetParams(mark.Id).Execute();
            Assert.Equal(1, foe.Statuses.Count);
            // Removes the first Poison, applied by the hero, leaving only the hero's Shield for
            // the key-based removal.
            foe.LocalAction("StatusGroup_RemoveStatus_BySourceId").SetParams(hero.Id).Execute();
            hero.LocalAction("StatusGroup_RemoveStatus").SetParams("Shield").Execute();
            Assert.Equal((0, 0), (foe.Statuses.Count, hero.Statuses.Count));
        }

        [Fact]
        public void StatsAnswerOwnerQueries_EffectorReactsToOwnerEvents()
        {
            var hero = SimplePools.Spawn<SHero>();
            // Lifetime 10 and layer 2.7, floored to 2 by the asset's rounding; with two layers the
            // Atk bonus still totals 5.
            var shield = hero.Statuses.Add("Shield", A, 10, 2.7);
            Assert.Equal(2, shield.Layer);
            Assert.Equal(15, hero.LocalQuery(SHero.P.Atk).ExecuteAsDouble());
            // Each hit removes one layer, so two hits leave 0 and the Shield is no longer alive;
            // UpdateLifeTime with zero time then clears it from the group and Atk returns to 10.
            hero.LocalEvent(SHero.E.OnHit).Execute();
            hero.LocalEvent(SHero.E.OnHit).Execute();
            Assert.False(shield.Alive);
            hero.Statuses.UpdateLifeTime(0);
            Assert.Equal(0, hero.Statuses.Count);
            Assert.Equal(10, hero.LocalQuery(SHero.P.Atk).ExecuteAsDouble());
        }

        [Fact]
        public void Override_MovesStatusToNewSourceGroup_ClearDespawnsSilently()
        {
            var hero = SimplePools.Spawn<SHero>();
            var mark = hero.Statuses.Add("Mark", A, 3);
            // AlwaysOverride returns the same Mark with B's source and lifetime 1; it moves to B's
            // source group, so removing by A leaves it in place.
            Assert.Same(mark, hero.Statuses.Add("Mark", B, 1));
            Assert.Equal((B, 1.0), (mark.SourceId.Value, mark.LifeTime));
            hero.Statuses.RemoveBySource(A);
            Assert.Equal(1, hero.Statuses.Count);
            hero.Heard.Clear();
            var id = mark.Id;
            // Clear despawns quietly: no events reach Heard, the entity leaves LogicCenter and
            // SourceId goes back to Guid.Empty.
            hero.Statuses.Clear();
            Assert.Empty(hero.Heard);
            Assert.Null(LogicCenter.GetEntity(id));
            Assert.Equal(Guid.Empty, mark.SourceId.Value);
        }

        [Fact]
        public void SourceIdMergeOverride_TakesIncomingSource()
        {
            var hero = SimplePools.Spawn<SHero>();
            var brand = hero.Statuses.Add("Brand", A);
            // Brand merges across sources and, with source id Override, takes the incoming B.
            Assert.Same(brand, hero.Statuses.Add("Brand", B));
            Assert.Equal(B, brand.SourceId.Value);
        }

        [Fact]
        public void RemoveSelfWhileTicked_DespawnsAfterLoop_NextStillTicked()
        {
            var hero = SimplePools.Spawn<SHero>();
            var id = hero.Statuses.Add("Brand", A).Id;
            var poison = hero.Statuses.Add("Poison", A, 3);
            // Brand removes itself on its first OnLifeUpdate during this tick, yet Poison still
            // ticks from 3 to 2.
            hero.Statuses.UpdateLifeTime(1);
            Assert.Null(LogicCenter.GetEntity(id));
            Assert.Equal(new BaseStatus[] { poison }, ToList(hero.Statuses));
            Assert.Equal(2, poison.LifeTime);
        }

        /// <summary>
        /// Copies the enumeration so Assert.Equal can compare statuses in the group's order.
        /// </summary>
        private static List<BaseStatus> ToList(C_BaseStatusGroup group)
        {
            var list = new List<BaseStatus>();
            foreach (var status in group) list.Add(status);
            return list;
        }
    }
}
