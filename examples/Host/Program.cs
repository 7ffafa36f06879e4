using System;
using System.IO;
using Utility;
using Utility.GameSystem.LogicFramework;
using Utility.PoolSystem;

namespace Host
{
    /// <summary>
    /// Does Unity's part: points the stand-in at the assets, starts the framework and drives it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            UnityEngine.Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            UtilityInitializer.Init();
            Utility.GameSystem.LocalizationSystem.LocalizationCenter.LoadSettings();

            var hero = SimplePools.Spawn<Unit>();
            var sword = SimplePools.Spawn<Item>();
            hero.Name = "Hero";
            sword.Name = "Sword";
            LogicUtility.Connect(hero.Id, sword.Id, Unit.R.Items);
            // The Regen buff's effector heals the hero for a third of each hit.
            hero.Buff.SetSetting("Regen");

            Console.WriteLine($"Hero Hp: {hero.LocalQuery(Unit.P.Hp).Execute()}");
            Console.WriteLine($"Hit for 30: {hero.LocalEvent(Unit.E.OnHit).SetParams(30).Execute()}");
            Console.WriteLine($"Hero Hp: {hero.LocalQuery(Unit.P.Hp).Execute()}");
            Console.WriteLine($"Heal for 15: {hero.LocalAction(Unit.A.Heal).SetParams(15).Execute()}");
            Console.WriteLine($"Hero Hp: {hero.LocalQuery(Unit.P.Hp).Execute()}");

            StatusScene.Run(hero);
            Scene.Run();
            Stage.Run();
            Unlocks.Run();
        }
    }
}
