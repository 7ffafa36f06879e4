/*
 * A smart collection of unlockables, indexed by setting key and grouped by unlocked flag.
 * Key-based helpers look up an item and forward the call to it. An unknown key gives false or
 * null. OnLock and OnUnlock are empty hooks that items call when their state changes with action
 * enabled.
 */
using Utility.DataStructure.SmartCollection;
using Utility.DataStruct;

namespace Utility.GameSystem.UnlockSystem
{
    public abstract class UnlockableCollection<TObject> : BaseSmartCollection<TObject> where TObject : Unlockable
    {
        public Dict<string> DictByKey { get; }
        public Grouped<bool> GroupByUnlocked { get; }
        protected UnlockableCollection()
        {
            // The key index reads obj.Setting.Key, and the group reads each item's Unlocked flag.
            DictByKey = DictBy(obj => obj.Setting.Key);
            GroupByUnlocked = GroupBy(obj => obj.Unlocked);
        }
        
        public virtual void OnLock(TObject unlockable)
        {
        }

        public virtual void OnUnlock(TObject unlockable)
        {
        }
        

        public virtual bool IsUnlocked(string key)
        {
            // An unknown key counts as locked.
            return DictByKey.TryGetValue(key)?.Unlocked ?? false;
        }

        public virtual TObject GetUnlockable(string key)
        {
            return DictByKey.TryGetValue(key);
        }
        
        public virtual bool TryUnlock(string key, Data data)
        {
            TObject unlockable = GetUnlockable(key);
            
            // Uses the Data overload, so the value is stored before the unlock rule is checked.
            // Unknown keys return false.
            return unlockable?.TryUnlock(data) ?? false;
        }
        
        public virtual bool TryLock(string key)
        {
            TObject unlockable = GetUnlockable(key);
            
            // No data is passed, so ByData items are checked against the value they already hold.
            return unlockable?.TryLock() ?? false;
        }


        public virtual void TryUnlock(IDataTable dataTable)
        {
            // Only currently locked items are visited. An item whose UnlockDataKey is not in the
            // table is skipped; any other item gets the table's value and an unlock attempt.
            foreach (TObject unlockable in GroupByUnlocked[false])
            {
                
                if (dataTable.TryGetValue(unlockable.Setting.UnlockDataKey, out Data value))
                    unlockable.TryUnlock(value);
            }
        }
        

        /// <summary>
        /// Returns true whenever the key exists, even if the item was already unlocked and nothing
        /// changed.
        /// </summary>
        public virtual bool ForceUnlock(string key, bool action = true)
        {
            TObject unlockable = GetUnlockable(key);

            if (unlockable == null)
                return false;

            unlockable.ForceUnlock(action);
            return true;
        }
        public virtual bool ForceLock(string key, bool action = true)
        {
            TObject unlockable = GetUnlockable(key);

            if (unlockable == null)
                return false;

            unlockable.ForceLock(action);
            return true;
        }
        
    }

    public class UnlockableCollection<TObject,TSetting> : UnlockableCollection<TObject> where TObject : Unlockable<TSetting>, new() where TSetting : UnlockableSetting
    {
        /// <summary>
        /// Forwards to the base Add.
        /// </summary>
        public virtual void Add(TObject obj)
        {
            base.Add(obj);
        }
    }
}
