using System;
using UnityEngine;
using Utility.GameSystem.PerformerSystem;

namespace Host
{
    /// <summary>
    /// Does the editor's part for the performer: builds its prefab and effect prefab (assets that a
    /// JSON file cannot hold), then spawns a performer, burns it and steps frames.
    /// </summary>
    public static class Stage
    {
        public static void Run()
        {
            var asset = Resources.Load<PerformerSettingObject>("Performer");
            var prefab = new GameObject("Performer");
            prefab.SetActive(false);
            prefab.AddComponent<AudioSource>();
            var performerPrefab = prefab.AddComponent<Performer>();
            ((IPerformerInternal)performerPrefab).SettingObj = asset;
            ((IPerformerInternal)performerPrefab).AnimatorList.Add(prefab.AddComponent<Animator>());
            asset.generated.prefab = prefab;
            var sparkPrefab = new GameObject("Spark");
            sparkPrefab.SetActive(false);
            asset.performs[1].vfxSettings[0].prefab = sparkPrefab.AddComponent<FollowPerformObject>();

            var performer = Performer.Spawn(asset.GetSetting());
            performer.EnterState("Burn");
            performer.InvokeEvent("Hit");
            Frame.Step(0.25f, 2);
            Console.WriteLine($"Burning: {performer.IsInState("Burn")}, effects: {performer.GetComponentsInChildren<FollowPerformObject>().Length}");
            Frame.Step(0.25f, 3);
            Console.WriteLine($"Burning: {performer.IsInState("Burn")}, effects: {performer.GetComponentsInChildren<FollowPerformObject>().Length}");
        }
    }
}
