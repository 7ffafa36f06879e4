/*
 * Binds a serializable data object to the ISavable it is saved from or loaded into. Each explicit
 * ISaveDataInternal method sets Obj before calling its abstract hook, so OnSaveData and OnLoadObj
 * can read Obj. The late hooks run later and do not rebind. The JSON settings keep shared and
 * cyclic data references by id, and Obj is never written to JSON.
 */
using Newtonsoft.Json;

namespace Utility.GameSystem.SaveSystem
{
    [JsonObject(MemberSerialization.OptOut, IsReference = true, ItemReferenceLoopHandling = ReferenceLoopHandling.Serialize)]
    public abstract class BaseSaveData : ISaveDataInternal
    {
        [JsonIgnore]
        public ISavable Obj { get; internal set; }


        protected abstract void OnSaveData(SaveContext context);
        protected abstract void OnLoadObj(LoadContext context);
        public abstract bool IsValid();


        #region ISavable Implement

        /// <summary>
        /// SaveContext calls this once per object, in the same pass as SaveData on nested objects.
        /// </summary>
        void ISaveDataInternal.SaveData(SaveContext context, ISavable obj)
        {
            Obj = obj;
            OnSaveData(context);
        }

        void ISaveDataInternal.LateSaveData(SaveContext context)
        {
            OnLateSaveData(context);
        }

        void ISaveDataInternal.LoadObj(LoadContext context, ISavable obj)
        {
            Obj = obj;
            OnLoadObj(context);
        }

        void ISaveDataInternal.LateLoadObj(LoadContext context)
        {
            OnLateLoadObj(context);
        }


        /// <summary>
        /// Empty by default. A subclass overrides these when it needs data that only exists after
        /// the whole graph has been visited.
        /// </summary>
        protected virtual void OnLateSaveData(SaveContext context) { }
        protected virtual void OnLateLoadObj(LoadContext context) { }

        #endregion
    }

    /// <summary>
    /// The typed Obj only casts the base value, so it throws InvalidCastException when the bound
    /// object is not a TObj.
    /// </summary>
    public abstract class BaseSaveData<TObj> : BaseSaveData
    {
        [JsonIgnore]
        public new TObj Obj => (TObj)base.Obj;
    }
}
