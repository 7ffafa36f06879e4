/*
 * Pooled lock state for one unlockable setting: an unlocked flag plus a current data value.
 * ForceUnlock and ForceLock flip the flag and, when asked, notify the owning collection.
 * TryUnlock, TryLock and TryUpdateState apply the setting's UnlockType. ByData compares
 * CurrentValue with the comparison setting, AlwaysLock never unlocks, AlwaysUnlock never locks,
 * and Manual follows whichever call is made, except in TryUpdateState. The Data overloads store
 * the value first and then run the matching check. The generic subclass adds a typed setting and a
 * separate typed collection reference, and its overrides notify that collection when it is set.
 */
using System;
using Utility.DataStruct;
using Utility.PoolSystem;
using Utility.SettingSystem;

namespace Utility.GameSystem.UnlockSystem
{
    public abstract class Unlockable : PoolItem
    {
        
        public virtual UnlockableCollection<Unlockable> Collection { get; protected set; }
        public virtual UnlockableSetting Setting { get; protected set; }
        
        /// <summary>
        /// For any type other than ByData, the goal is the default Data.
        /// </summary>
        public virtual Data TargetValue => Setting.UnlockDataGoal;
        public virtual bool Unlocked { get; protected set; }
        public virtual Data CurrentValue { get; protected set; }
        
        /// <summary>
        /// Null while no setting is assigned, such as after despawn.
        /// </summary>
        public virtual string Key => Setting?.Key;

        
        /// <summary>
        /// Sets only the base Setting and Collection properties.
        /// </summary>
        public virtual void Init(UnlockableSetting setting, UnlockableCollection<Unlockable> collection)
        {
            Setting = setting;
            Collection = collection;
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            // Clears setting, collection, flag and value so an item reused from the pool starts
            // locked with a default value.
            base.OnDespawn(context);
            Collection = null;
            Setting = null;
            Unlocked = false;
            CurrentValue = default;
        }
        
        public virtual void SetCurrentCollection(UnlockableCollection<Unlockable> collection)
        {
            Collection = collection;
        }


        public virtual void SetCurrentData(Data data)
        {
            // Only ByData items keep data. For other types CurrentValue stays as it was, which is
            // default after a spawn.
            if (!Setting.UseUnlockData)
                return;

            CurrentValue = data;
        }

        public virtual void ForceUnlock(bool action = true)
        {
            // Calling it when already unlocked does nothing, so no callback fires twice. Passing
            // false restores the flag silently, and with true the Collection must be set.
            if (Unlocked)
                return;
            
            Unlocked = true;
            if (action)
            {
                Collection.OnUnlock(this);
            }
        }
        public virtual void ForceLock(bool action = true)
        {
            if (!Unlocked)
                return;
            
            Unlocked = false;
            if (action)
            {
                Collection.OnLock(this);
            }
        }
        
        /// <summary>
        /// Returns true only when this call changed the state. An item that is already unlocked
        /// returns false.
        /// </summary>
        public virtual bool TryUnlock()
        {
            if(Unlocked)
                return false;
            switch (Setting.UnlockType)
            {
                // AlwaysLock leaves the switch and returns false.
                case UnlockableSetting.UnlockTypes.AlwaysLock:
                    break;
                case UnlockableSetting.UnlockTypes.ByData:
                    // ByData unlocks only when the comparison accepts CurrentValue; otherwise it
                    // stays locked and returns false.
                    if (Setting.ComparisonSetting.Compare(CurrentValue))
                    {
                        ForceUnlock();
                        return true;
                    }
                    return false;
                // Manual and AlwaysUnlock unlock on request, and the collection is notified.
                case UnlockableSetting.UnlockTypes.Manual:
                case UnlockableSetting.UnlockTypes.AlwaysUnlock:
                    ForceUnlock();
                    return true;
                default:
                    // Any UnlockTypes value not listed here throws.
                    throw new ArgumentOutOfRangeException();
            }
            return false;
        }
        
        /// <summary>
        /// The mirror of TryUnlock. AlwaysUnlock never locks, ByData locks only when the comparison
        /// rejects CurrentValue, and Manual and AlwaysLock lock on request.
        /// </summary>
        public virtual bool TryLock()
        {
            if(!Unlocked)
                return false;
            switch (Setting.UnlockType)
            {
                case UnlockableSetting.UnlockTypes.AlwaysUnlock:
                    break;
                case UnlockableSetting.UnlockTypes.ByData:
                    if (!Setting.ComparisonSetting.Compare(CurrentValue))
                    {
                        ForceLock();
                        return true;
                    }
                    return false;
                case UnlockableSetting.UnlockTypes.Manual:
                case UnlockableSetting.UnlockTypes.AlwaysLock:
                    ForceLock();
                    return true;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return false;
        }

        /// <summary>
        /// Re-evaluates the rule in both directions, for example a ByData item locks again when its
        /// value drops below the goal, and Manual is treated like AlwaysUnlock.
        /// </summary>
        public virtual void TryUpdateState()
        {
            if (!Unlocked)
            {
                switch (Setting.UnlockType)
                {
                    case UnlockableSetting.UnlockTypes.ByData:
                        if (Setting.ComparisonSetting.Compare(CurrentValue))
                            ForceUnlock();
                        return;
                    case UnlockableSetting.UnlockTypes.Manual:
                    case UnlockableSetting.UnlockTypes.AlwaysUnlock:
                        ForceUnlock();
                        return;
                    case UnlockableSetting.UnlockTypes.AlwaysLock:
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

            }
            else
            {
                // Unlike TryLock, an unlocked Manual item stays unlocked here. AlwaysLock forces
                // the lock.
                switch (Setting.UnlockType)
                {
                    case UnlockableSetting.UnlockTypes.Manual:
                    case UnlockableSetting.UnlockTypes.AlwaysUnlock:
                        break;
                    case UnlockableSetting.UnlockTypes.ByData:
                        if (!Setting.ComparisonSetting.Compare(CurrentValue))
                            ForceLock();
                        return;
                    case UnlockableSetting.UnlockTypes.AlwaysLock:
                        ForceLock();
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
            }

        }
        
        public virtual bool TryUnlock(Data data)
        {
            // Stores the value first so the check that follows sees it, for example a new score
            // for a ByData item.
            SetCurrentData(data);
            return TryUnlock();
        }
        
        public virtual bool TryLock(Data data)
        {
            SetCurrentData(data);
            return TryLock();
        }
        
        public virtual void TryUpdateState(Data data)
        {
            SetCurrentData(data);
            TryUpdateState();
        }
        
    }
    
    public class Unlockable<TSetting> : Unlockable where TSetting : UnlockableSetting
    {
        /// <summary>
        /// The getter is a direct cast of the base Setting, so it throws if the base holds a
        /// setting of another type.
        /// </summary>
        public new TSetting Setting
        {
            get => (TSetting) base.Setting;
            set => base.Setting = value;
        }

        /// <summary>
        /// A separate backing property from the base Collection; the overrides below fall back to
        /// the base one, set through the base Init or SetCurrentCollection, when this one is unset.
        /// </summary>
        public new UnlockableCollection<Unlockable<TSetting>> Collection { get; protected set; }

        /// <summary>
        /// Takes an instance from SimplePools and sets its typed Setting and typed Collection. The
        /// base Collection stays unset, so callbacks go to the typed collection.
        /// </summary>
        public static Unlockable<TSetting> Spawn(TSetting setting, UnlockableCollection<Unlockable<TSetting>> collection)
        {
            Unlockable<TSetting> unlockable = SimplePools.Spawn<Unlockable<TSetting>>();
            
            unlockable.Setting = setting;
            unlockable.Collection = collection;
            
            return unlockable;
        }

        /// <summary>
        /// An overload rather than an override. It sets the typed collection, while the base Init
        /// sets only the base one.
        /// </summary>
        public virtual void Init(TSetting setting, UnlockableCollection<Unlockable<TSetting>> collection)
        {
            Setting = setting;
            Collection = collection;
        }

        /// <summary>
        /// Overridden so the callback goes to the typed collection, or to the base one when only
        /// that was set.
        /// </summary>
        public override void ForceUnlock(bool action = true)
        {
            if (Unlocked)
                return;
            
            Unlocked = true;
            if (action)
            {
                // The typed collection wins when both are set. When action is true, at least one
                // of the two must be non-null.
                if (Collection != null)
                {
                    Collection.OnUnlock(this);
                }
                else
                {
                    base.Collection.OnUnlock(this);
                }
            }
        }
        public override void ForceLock(bool action = true)
        {
            if (!Unlocked)
                return;
            
            Unlocked = false;
            if (action)
            {
                if (Collection != null)
                {
                    Collection.OnLock(this);
                }
                else
                {
                    base.Collection.OnLock(this);
                }
            }
        }
        
        /// <summary>
        /// Hides the base method and sets only the typed collection. The base SetCurrentCollection
        /// sets only the base one.
        /// </summary>
        public new void SetCurrentCollection(UnlockableCollection<Unlockable<TSetting>> collection)
        {
            Collection = collection;
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            // The base OnDespawn clears setting, flag, value and the base collection. The typed
            // collection is cleared here.
            base.OnDespawn(context);
            Collection = null;
        }
    }
}
