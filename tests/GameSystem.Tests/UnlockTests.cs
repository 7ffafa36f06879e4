/*
 * Exercises the unlock system through xUnit tests. Small subclasses record each unlock and lock
 * callback in a Log list. A helper writes four unlock assets, the setting center loads them, and
 * the tests drive collections through those settings, comparing logs and states with expected
 * values. The logic-framework test also round-trips an entity through save data serialized as
 * JSON: TUnlocksData copies unlockable records out on save and feeds them back through
 * ProcessUnlockable on load. Both asset-based tests switch to a fresh asset folder before any
 * asset is written or loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Utility;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.SaveSystem;
using Utility.GameSystem.UnlockSystem;
using Utility.GameSystem.UnlockSystem.Logic;
using Utility.PoolSystem;
using Utility.SettingSystem;
using Xunit;

namespace GameSystem.Tests
{
    // A game's unlock setting: the asset class and its setting.
    public class TUnlockObject : UnlockableSettingObject<TUnlockSetting>
    {
    }

    public class TUnlockSetting : UnlockableSetting<TUnlockObject>
    {
    }

    /// <summary>
    /// A collection that writes its callbacks down, as "+key" and "-key".
    /// </summary>
    public class TUnlockCollection : UnlockableCollection<Unlockable<TUnlockSetting>, TUnlockSetting>
    {
        /// <summary>
        /// Entries are appended in call order, so one list comparison checks the exact sequence of
        /// unlocks and locks.
        /// </summary>
        public readonly List<string> Log = new List<string>();
        public override void OnUnlock(Unlockable<TUnlockSetting> unlockable) => Log.Add("+" + unlockable.Key);
        public override void OnLock(Unlockable<TUnlockSetting> unlockable) => Log.Add("-" + unlockable.Key);
    }

    /// <summary>
    /// Overrides only OnUnlock, so the test built on it can observe only unlock callbacks reaching
    /// a collection of the non-generic Unlockable.
    /// </summary>
    public class TBaseUnlockCollection : UnlockableCollection<Unlockable>
    {
        public readonly List<string> Log = new List<string>();
        public override void OnUnlock(Unlockable unlockable) => Log.Add("+" + unlockable.Key);
    }

    public class TLogicUnlockObject : LogicUnlockableSettingObject<TLogicUnlockSetting>
    {
    }

    public class TLogicUnlockSetting : LogicUnlockableLogicSetting<TLogicUnlockObject>
    {
    }

    // A game's unlock entity, saved by its own save data.
    [LogicDefinition("TUnlocks", "解锁")]
    public class TUnlocks : LogicUnlockableCollection<TLogicUnlockSetting, TUnlocksData>
    {
        public readonly List<string> Log = new List<string>();
        /// <summary>
        /// Callbacks here receive the key string rather than the unlockable; the restore test
        /// asserts this log stays empty after loading saved data.
        /// </summary>
        public override void OnUnlock(string key) => Log.Add("+" + key);
        public override void OnLock(string key) => Log.Add("-" + key);

        [PropertyEnum]
        public static class P
        {
            /// <summary>
            /// The Gate asset's effector in the logic test targets this property through the key
            /// TUnlocks::Bonus.
            /// </summary>
            [Number("奖励")] public const string Bonus = "Bonus";
        }
    }

    public class TUnlocksData : BaseSaveData<TUnlocks>
    {
        /// <summary>
        /// A public list field, so it is what the JSON save carries between SaveToData and
        /// LoadFromData.
        /// </summary>
        public List<TUnlocks.UnlockableData> unlockables = new List<TUnlocks.UnlockableData>();

        /// <summary>
        /// Appends one record per entry in the entity's unlockable data collection; it adds to the
        /// list instead of replacing it.
        /// </summary>
        protected override void OnSaveData(SaveContext context) =>
            unlockables.AddRange(Obj.UnlockableDataCollection.Select(u => new TUnlocks.UnlockableData(u)));

        /// <summary>
        /// Replays each saved record into the entity, in list order.
        /// </summary>
        protected override void OnLoadObj(LoadContext context) => unlockables.ForEach(Obj.ProcessUnlockable);

        public override bool IsValid() => true;
    }

    /// <summary>
    /// xUnit runs tests in the same named collection one after another, which matters because they
    /// share the setting center and the asset folder.
    /// </summary>
    [Collection("Global")]
    public class UnlockTests
    {
        /// <summary>
        /// Writes one unlock asset a setting into the resources folder: Door is Manual, Gate
        /// unlocks when Gold reaches 10 (and holds gateFields), Free is AlwaysUnlock and Never
        /// AlwaysLock.
        /// </summary>
        internal static void WriteUnlockAssets(string objectType, string gateFields = "")
        {
            Write("Door", objectType, "\"unlockType\":0");
            // gateFields is spliced in after the comparison setting with no separator of its own,
            // so caller text must begin with a comma, as the logic test's effector JSON does.
            Write("Gate", objectType, "\"unlockType\":1,\"unlockDataKey\":\"Gold\",\"comparisonSetting\":{\"compareTo\":{\"type\":1,\"number\":10}}" + gateFields);
            Write("Free", objectType, "\"unlockType\":2");
            Write("Never", objectType, "\"unlockType\":3");
        }

        /// <summary>
        /// Door, for example, becomes {"$type":"GameSystem.Tests.TUnlockObject,
        /// GameSystem.Tests","unlockType":0}.
        /// </summary>
        private static void Write(string name, string objectType, string fields) =>
            TestAssets.Write(name, $"{{\"$type\":\"{objectType}, GameSystem.Tests\",{fields}}}");

        [Fact]
        public void UnlockableCollection_UnlocksByTypeKeyAndDataTable()
        {
            TestAssets.NewFolder();
            WriteUnlockAssets("GameSystem.Tests.TUnlockObject");
            SettingCenter.LoadSettings();
            var collection = new TUnlockCollection();
            // Spawns one unlockable per loaded setting, so the collection holds exactly the four
            // written assets.
            foreach (var setting in SettingCenter.GetSettings<TUnlockSetting>())
                collection.Add(Unlockable<TUnlockSetting>.Spawn(setting, collection));

            // The expected results show Gate's comparison failing with 5 and passing with 12.
            Assert.False(collection.TryUnlock("Gate", 5));
            Assert.True(collection.TryUnlock("Gate", 12));
            // Once unlocked, Gate refuses TryLock, and the manual Door accepts both directions.
            // Free reports success on unlock but refuses to lock, and Never refuses TryUnlock but
            // yields to the Force calls.
            Assert.False(collection.TryLock("Gate"));
            Assert.False(collection.TryUnlock("Never", 1));
            Assert.True(collection.TryUnlock("Door", default));
            Assert.True(collection.TryLock("Door"));
            Assert.True(collection.TryUnlock("Free", default));
            Assert.False(collection.TryLock("Free"));
            Assert.True(collection.ForceUnlock("Never"));
            Assert.True(collection.ForceLock("Never"));
            Assert.False(collection.ForceUnlock("Nope"));
            // Failed attempts add nothing to the log, and the unknown key Nope returns false
            // without a callback.
            Assert.Equal(new[] { "+Gate", "+Door", "-Door", "+Free", "+Never", "-Never" }, collection.Log);

            // The bulk unlock walks the locked ones, Gate locked again among them.
            collection.ForceLock("Gate", false);
            // With Gold 9, Gate stays locked; at 10 it unlocks and records 10 as its CurrentValue,
            // while Door, locked earlier, is not opened by the table.
            collection.TryUnlock(new DataTable { ["Gold"] = 9 });
            Assert.False(collection.IsUnlocked("Gate"));
            collection.TryUnlock(new DataTable { ["Gold"] = 10 });
            Assert.True(collection.IsUnlocked("Gate"));
            Assert.Equal(10, collection.GetUnlockable("Gate").CurrentValue.AsDouble());
            Assert.False(collection.IsUnlocked("Door"));

            // A re-check leaves a manually unlocked Door unlocked.
            collection.ForceUnlock("Door", false);
            // Re-evaluates this one unlockable on its own; the assertion expects the manual type
            // to keep its forced state.
            collection.GetUnlockable("Door").TryUpdateState();
            Assert.True(collection.IsUnlocked("Door"));

            // Set up through the base Init, the callback reaches the base collection.
            var baseCollection = new TBaseUnlockCollection();
            // Taken from the pool and initialised by hand with a collection of the base Unlockable
            // type, so callbacks are routed there.
            var door = SimplePools.Spawn<Unlockable<TUnlockSetting>>();
            door.Init(SettingCenter.GetSetting<TUnlockSetting>("Door"), baseCollection);
            door.ForceUnlock();
            Assert.Equal(new[] { "+Door" }, baseCollection.Log);
        }

        [Fact]
        public void LogicUnlockableCollection_FilledOnSpawn_UnlocksQueriesSavesRestoresAndRunsEffector()
        {
            TestAssets.NewLogicFolder();
            // Gate's effector adds 3 to the entity's Bonus.
            WriteUnlockAssets("GameSystem.Tests.TLogicUnlockObject", """
                ,"effector":{"onQuerySettings":[{"propertyComponent":{"propertyKey":"TUnlocks::Bonus","componentKey":"Base"},
                 "expressionTree":{"root":{"children":[{"nodeType":"QueryReturn","param":{
                  "$type":"Utility.GameSystem.LogicFramework.ExpressionTree.QueryReturnNode+Setting, Utility.GameSystem",
                  "returnData":{"data":{"type":1,"number":3}}}}]}}}]}
                """);
            UtilityInitializer.Init();

            // Spawning alone fills the entity with the four settings, as the UnlockableCount of 4
            // shows. Gate's effector already contributes 3 to Bonus before Gate is unlocked.
            var unlocks = SimplePools.Spawn<TUnlocks>();
            Assert.Equal(4, unlocks.LocalQuery("UnlockableCount").ExecuteAsDouble());
            Assert.Equal(3, unlocks.LocalQuery(TUnlocks.P.Bonus).ExecuteAsDouble());
            Assert.False(unlocks.Unlock("Gate", 5));
            Assert.True(unlocks.Unlock("Gate", 12));
            Assert.True(unlocks.Unlock("Door"));
            Assert.True(unlocks.Lock("Door"));
            Assert.False(unlocks.Lock("Nope"));
            Assert.Equal(new[] { "+Gate", "+Door", "-Door" }, unlocks.Log);

            // Gate comes back unlocked with CurrentValue 12. Door stays locked because it was
            // locked again before saving, and loading fires no callbacks.
            var json = JsonConvert.SerializeObject(SaveContext.SaveToData(unlocks));
            var restored = SimplePools.Spawn<TUnlocks>();
            LoadContext.LoadFromData(restored, json);
            Assert.True(restored.TryGetUnlockable("Gate", out var gate) && gate.Unlocked);
            Assert.Equal(12, gate.CurrentValue.AsDouble());
            Assert.False(restored.UnlockableDataCollection.IsUnlocked("Door"));
            Assert.Empty(restored.Log);
        }

        [Fact]
        public void DataComparison_ComparesNumbersByValueAndOtherDataByText()
        {
            // Local helper for a single comparison; each argument is converted to Data from a
            // double, string or bool.
            bool Compare(Data value, Data compareTo) => new DataComparisonSetting { compareTo = compareTo }.Compare(value);
            // Numbers compare by value, so 9.5 against 10 fails; strings match by text, and true
            // against false does not.
            Assert.True(Compare(10.0, 10.0));
            Assert.False(Compare(9.5, 10.0));
            Assert.True(Compare("Gold", "Gold"));
            Assert.False(Compare(true, false));
        }
    }
}
