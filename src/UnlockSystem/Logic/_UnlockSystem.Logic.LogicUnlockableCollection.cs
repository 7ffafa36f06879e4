/*
 * A logic object holding one pooled Unlockable for each loaded setting of type TSetting, with
 * unlock and lock by key. On every spawn it empties its data collection and refills it from
 * SettingCenter. Unlock and Lock forward to the collection and call the OnUnlock and OnLock hooks
 * only when the state changed. ProcessUnlockable applies a saved UnlockableData snapshot without
 * firing collection callbacks. The local UnlockableCount property answers queries with the item
 * count, and the component registers each item's setting as a named sub-component.
 */
using System;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Effector;
using Utility.GameSystem.SaveSystem;
using Utility.GeneralObject;
using Utility.PoolSystem;
using Utility.SettingSystem;

namespace Utility.GameSystem.UnlockSystem.Logic
{
    public class LogicUnlockableCollection<TSetting, TSaveData> : LogicGeneralObject<LogicUnlockableCollection<TSetting, TSaveData>>, ISavable where TSetting : UnlockableSetting
    {
        
        [PropertyEnum]
        public class Properties_Unlockable
        {
            [Number("可解锁物体的数量", true, true)]
            [IsLocal]
            public const string UnlockableCount = "UnlockableCount";
        }
        
        [EventEnum]
        public class Events_Unlockable
        {
        }

        [ActionEnum]
        public class Actions_Unlockable
        {
            
        }

        /// <summary>
        /// C_UnlockableCollection reads UnlockableDataCollection through Obj, so the sub-components
        /// it reports follow the current items.
        /// </summary>
        [Component]
        public C_UnlockableCollection UnlockableSettingCollection { get; protected set; } = new C_UnlockableCollection();

        /// <summary>
        /// Items are found by their setting's Key through DictByKey.
        /// </summary>
        public UnlockableCollection<Unlockable<TSetting>, TSetting> UnlockableDataCollection { get; set; } = new UnlockableCollection<Unlockable<TSetting>, TSetting>();

        /// <summary>
        /// Reports TSaveData to the save system through ISavable.
        /// </summary>
        public Type SaveDataType => typeof(TSaveData);


        /// <summary>
        /// Each spawn fills the collection anew from the settings.
        /// </summary>
        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);
            UnlockableDataCollection.Clear();
            Init();
        }

        protected void Init()
        {
            // Each item is spawned with this collection as its typed Collection. Its ForceUnlock
            // and ForceLock callbacks therefore go to this collection. Add is what makes the item
            // reachable by key.
            foreach (TSetting setting in SettingCenter.GetSettings<TSetting>())
            {
                Unlockable<TSetting> unlockable = Unlockable<TSetting>.Spawn(setting, UnlockableDataCollection);
                UnlockableDataCollection.Add(unlockable);
            }
        }
        
        public virtual bool TryGetUnlockable(string key, out Unlockable<TSetting> unlockable)
        {
            return UnlockableDataCollection.DictByKey.TryGetValue(key, out unlockable);
        }

        /// <summary>
        /// The item stores data first, and only a ByData item keeps it. It then tries to unlock by
        /// its rule; the collection's own OnUnlock fires inside that step, before this object's
        /// OnUnlock(key). An unknown key returns false.
        /// </summary>
        public virtual bool Unlock(string key, Data data = default)
        {
            bool flag = UnlockableDataCollection.TryUnlock(key, data);
            if (flag)
            {
                OnUnlock(key);
            }

            return flag;
        }
        
        /// <summary>
        /// No data is passed, so a ByData item is checked against the CurrentValue it already
        /// holds.
        /// </summary>
        public virtual bool Lock(string key)
        {
            bool flag = UnlockableDataCollection.TryLock(key);
            if (flag)
            {
                OnLock(key);
            }

            return flag;
        }
        
        public virtual void OnUnlock(string key)
        {
            
        }
        
        public virtual void OnLock(string key)
        {
            
        }
        
        /// <summary>
        /// Restores a snapshot with ForceUnlock(false) or ForceLock(false). This sets the flag
        /// without checking the unlock rule and without notifying the collection. SetCurrentData
        /// keeps the value only for ByData items. Snapshots whose key matches no item are ignored.
        /// </summary>
        public virtual void ProcessUnlockable(UnlockableData data)
        {
            if (TryGetUnlockable(data.key, out Unlockable<TSetting> unlockable))
            {
                if (data.unlocked)
                {
                    unlockable.ForceUnlock(false);
                }
                else
                {
                    unlockable.ForceLock(false);
                }
                unlockable.SetCurrentData(data.currentValue);
            }
        }

        public struct UnlockableData
        {
            public string key;
            public bool unlocked;
            public Data currentValue;
            /// <summary>
            /// Captures key, unlocked flag and current value from a live item, giving the snapshot
            /// that ProcessUnlockable applies.
            /// </summary>
            public UnlockableData(Unlockable unlockable)
            {
                key = unlockable.Key;
                unlocked = unlockable.Unlocked;
                currentValue = unlockable.CurrentValue;
            }
        }


        protected override bool OnQuery(OnQueryContext context)
        {
            // Non-local queries go straight to the base. Among local keys only UnlockableCount is
            // answered here; any other local key also falls through to the base.
            if (!context.IsLocal) return base.OnQuery(context);
            
            switch (context.LocalKey)
            {
                case Properties_Unlockable.UnlockableCount:
                    context.TryAdd_Base(UnlockableDataCollection.Count);
                    return true;
            }
            return base.OnQuery(context);
        }
        

        
        public class C_UnlockableCollection : LogicBaseComponent
        {
            
            protected override void OnCollectComponents(OnCollectComponentContext context)
            {
                base.OnCollectComponents(context);
                foreach (Unlockable<TSetting> unlockable in Obj.UnlockableDataCollection)
                {
                    // Each setting is named after its item's key; for example, key "Gold" gives
                    // "Setting_Gold".
                    context.Add(unlockable.Setting, $"Setting_{unlockable.Key}");
                }
            }
        }
        
    }

    public abstract class LogicUnlockableSettingObject : UnlockableSettingObject
    {
        /// <summary>
        /// A settings object with its own effector settings object, which
        /// LogicUnlockableLogicSetting turns into its Effector.
        /// </summary>
        public LogicEffectorSettingObject effector = new LogicEffectorSettingObject();
        
    }
    
    public abstract class LogicUnlockableSetting : UnlockableSetting
    {
        public LogicEffectorSetting Effector { get; protected set; }

        protected override void OnCollectComponents(OnCollectComponentContext context)
        {
            base.OnCollectComponents(context);
            
            // Effector is assigned in LogicUnlockableLogicSetting.OnInit.
            context.Add(Effector, "Effector");
        }
    }
    
    public abstract class LogicUnlockableSettingObject<TLogicSetting> : LogicUnlockableSettingObject, ISettingObject<TLogicSetting> where TLogicSetting : UnlockableSetting, new()
    {
        public override Type SettingType => typeof(TLogicSetting);
        /// <summary>
        /// Hides the base GetSetting and casts its result to the concrete setting type that
        /// SettingType reports.
        /// </summary>
        public new TLogicSetting GetSetting(bool forceInit = false)
        {
            return (TLogicSetting) base.GetSetting(forceInit);
        }
    }
    
    public abstract class LogicUnlockableLogicSetting<TLogicSettingObject> : LogicUnlockableSetting where TLogicSettingObject : LogicUnlockableSettingObject
    {
        protected new TLogicSettingObject SettingObject => (TLogicSettingObject)base.SettingObject;

        protected override void OnInit()
        {
            base.OnInit();
            // Runs after base.OnInit. It asks the effector settings object for its setting with
            // forceInit set to true.
            Effector = SettingObject.effector.GetSetting(true);
        }
    }
}
