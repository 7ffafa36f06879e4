using System;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.UnlockSystem.Logic;
using Utility.PoolSystem;

namespace Host
{
    public class AchievementObject : LogicUnlockableSettingObject<Achievement>
    {
    }

    public class Achievement : LogicUnlockableLogicSetting<AchievementObject>
    {
    }

    /// <summary>
    /// The game's achievements, one for each Achievement asset; the start saves none, so it names
    /// no save data.
    /// </summary>
    [LogicDefinition("Achievements", "成就")]
    public class Achievements : LogicUnlockableCollection<Achievement, object>
    {
    }

    public static class Unlocks
    {
        public static void Run()
        {
            var achievements = SimplePools.Spawn<Achievements>();
            Console.WriteLine($"Achievements: {achievements.LocalQuery("UnlockableCount").Execute()}; Rich unlocked with 120 gold: {achievements.Unlock("Rich", 120)}");
        }
    }
}
