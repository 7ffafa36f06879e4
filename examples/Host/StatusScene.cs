using System;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.GameSystem.StatusSystem;
using Utility.GeneralObject;
using Utility.PoolSystem;

namespace Host
{
    /// <summary>
    /// The game's status kind; each status is made from an asset such as Poison.
    /// </summary>
    [LogicDefinition("Status", "状态")]
    public class Status : BaseStatus<StatusSetting>
    {
    }

    public class StatusSetting : BaseStatusSetting
    {
        protected override string CategoryKey => "Status";
    }

    public class StatusObject : BaseStatusSettingObject<StatusSetting>
    {
    }

    /// <summary>
    /// A unit's statuses, each spawned with the asset of its key.
    /// </summary>
    public class UnitStatuses : C_BaseStatusGroup<Status>
    {
        protected override BaseStatus SpawnStatus(string key)
        {
            var status = SimplePools.Spawn<Status>();
            status.SettingLogic.SetSetting(key);
            return status;
        }
    }

    /// <summary>
    /// Adds the status group's relation, queries, events and actions to the unit's category.
    /// </summary>
    public class UnitDefiner : BaseCustomDefiner
    {
        public override void OnEnumsLoaded(LogicCategorySettingObject category) =>
            C_BaseStatusGroup.SetupCategory(category, "Status", typeof(StatusSetting));
    }

    [CustomDefiner(typeof(UnitDefiner))]
    public partial class Unit
    {
        [Component] public UnitStatuses Statuses { get; } = new UnitStatuses();
    }

    /// <summary>
    /// Poisons the hero for two seconds and ticks its statuses a second at a time.
    /// </summary>
    public static class StatusScene
    {
        public static void Run(Unit hero)
        {
            hero.Statuses.Add("Poison", hero.Id, 2);
            for (var time = 0; time <= 2; time++)
            {
                if (time > 0) hero.Statuses.UpdateLifeTime(1);
                Console.WriteLine($"Poison at {time} s: Hp {hero.LocalQuery(Unit.P.Hp).Execute()}, " +
                                  $"negative statuses {hero.LocalQuery("StatusGroup_Count_Negative").Execute()}");
            }
        }
    }
}
