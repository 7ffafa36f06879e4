/*
 * Pooled contexts walk an object graph during a save or load. SaveToData and LoadFromData spawn a
 * root context. Nested SaveData and LoadObj calls spawn sub-contexts under that root, and all of
 * them share the root's dictionary from ISavable to context, so each object is handled once and
 * cycles stop. When the walk ends, the late hook runs for every registered context, then the
 * sub-contexts and the root are despawned, and despawning unbinds each data object from its
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.PoolSystem;

namespace Utility.GameSystem.SaveSystem
{
    public abstract class BaseSLContext : PoolItem
    {
        /// <summary>
        /// A context spawned without a parent param is its own root. Sub-contexts are spawned with
        /// RootContext, so every context points straight at the single root.
        /// </summary>
        public BaseSLContext RootContext { get; protected set; }

        public ISavable Obj { get; protected set; }
        public BaseSaveData Data { get; protected set; }
        public object Param { get; protected set; }

        /// <summary>
        /// Every context reads and writes the root's dictionary, so a sub-context's own
        /// m_contextDict stays empty.
        /// </summary>
        protected Dictionary<ISavable, BaseSLContext> ContextDict => RootContext.m_contextDict;
        private readonly Dictionary<ISavable, BaseSLContext> m_contextDict = new();


        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);

            RootContext = context.TryGetParam<BaseSLContext>(out var root) ? root : this;
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);

            RootContext = null;

            Obj = null;
            // The data's binding to its object ends with the save or load.
            Data.Obj = null;
            Data = null;

            // Only the root's dictionary ever holds entries, so clearing it is what resets a
            // pooled root.
            m_contextDict.Clear();
        }


        /// <summary>
        /// Only on a root does this release anything. Despawning each sub-context runs OnDespawn,
        /// which sets that context's Data.Obj to null.
        /// </summary>
        protected void DespawnSubContexts()
        {
            foreach (var context in m_contextDict.Values) //遍历Root中的全部ctx, 
            {
                if(context == this) continue; //不释放当前ctx。
                SimplePools.Despawn(context);
            }

            m_contextDict.Clear();
        }
    }

    public class LoadContext : BaseSLContext
    {
        public new LoadContext RootContext => (LoadContext)base.RootContext;


        public static void LoadFromData(ISavable obj, BaseSaveData data, object param = null)
        {
            // Order: load the whole graph, run the late hooks over every registered context,
            // release the sub-contexts, then release the root.
            var loadContext = SimplePools.Spawn<LoadContext>();
            loadContext.InternalLoad(obj, data, param);
            loadContext.InvokeLateEvent();
            loadContext.DespawnSubContexts();
            SimplePools.Despawn(loadContext);
        }

        public static void LoadFromData(ISavable obj, string jsonStr, object param = null)
        {
            var type = obj.SaveDataType;
            // If the JSON deserialises to null (for example the text "null"), a fresh instance of
            // SaveDataType is used instead.
            var data = (BaseSaveData)(Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr, type) ?? Activator.CreateInstance(type));

            LoadFromData(obj, data, param);
        }


        private TObj CreateObj<TObj>(BaseSaveData data, Func<BaseSaveData, TObj> objCreator)
        {
            // Tried in order: the caller's creator, then the pool if TObj implements IPoolItem,
            // otherwise a parameterless constructor that may be non-public.
            if (objCreator != null) return objCreator(data);

            if (typeof(TObj).HasInterface<IPoolItem>()) return (TObj)SimplePools.Spawn(typeof(TObj));

            return (TObj)Activator.CreateInstance(typeof(TObj),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                null, null, null);
        }

        private void InternalLoad(ISavable obj, BaseSaveData data, object param)
        {
            Param = param;
            Obj = obj ?? throw new NullReferenceException(nameof(obj));
            Data = data ?? throw new NullReferenceException(nameof(data));

            // The data must be exactly the object's SaveDataType or a subclass of it.
            if (!data.GetType().IsOrSubclassOf(obj.SaveDataType))
            {
                //save/load不匹配。
                throw new($"SaveData type not match, is {data.GetType()}, require {obj.SaveDataType}");
            }

            // Registration happens before the data's LoadObj runs, so nested GetData and LoadObj
            // calls can already see this object. If the same object is registered twice, Add
            // throws.
            ContextDict.Add(obj, this);

            ((ISaveDataInternal)data).LoadObj(this, obj);
        }
        
        private void InvokeLateEvent()
        {
            foreach (BaseSLContext context in ContextDict.Values)
            {
                ((ISaveDataInternal)context.Data).LateLoadObj((LoadContext)context);
            }
        }
        
        

        /// <summary>
        /// Returns the object bound to data. If data is this context's own data, the result is Obj.
        /// If data is already bound from earlier in this pass, that object is returned without
        /// reloading. Otherwise a new object is created and loaded in a sub-context under the root.
        /// onAfterCreate runs after that nested load, including its children, but before any late
        /// hooks.
        /// </summary>
        public TObj LoadObj<TObj>(BaseSaveData data, Func<BaseSaveData, TObj> objCreator = null, object param = null,
            Action<TObj> onAfterCreate = null) where TObj : ISavable
        {
            if (data == null) return default;

            //Normal Case: This.obj有data, 并且load尚未初始化，加载。  This Recursive Case.
            //Ambiguous Case: This.data, but load already loaded, use existed obj
            //Special Case: This.obj挂了递归引用, 如果是自己，实例已经存在，直接返回。
            if (data == Data) return (TObj)Obj;

            // data.Obj serves as the "already loaded" mark. ISaveDataInternal.LoadObj sets it and
            // despawn clears it, so each data object loads once per pass.
            if (data.Obj == null)
            {
                //加载对象的context，应该用跟obj挂钩的RootContext
                var objLoadContext = SimplePools.Spawn<LoadContext>(RootContext);

                var obj = CreateObj(data, objCreator);
                objLoadContext.InternalLoad(obj, data, param);

                onAfterCreate?.Invoke((TObj)data.Obj);
            }

            return (TObj)data.Obj;
        }

        /// <summary>
        /// If data is already bound, the obj passed in is ignored and the bound object is returned.
        /// </summary>
        public TObj LoadObj<TObj>(BaseSaveData data, TObj obj, object param = null) where TObj : ISavable
        {
            if (data == null) return default;

            if (data == Data) return (TObj)Obj;

            if (data.Obj == null)
            {
                //加载对象的context，应该用跟obj挂钩的RootContext
                var objLoadContext = SimplePools.Spawn<LoadContext>(RootContext);
                
                objLoadContext.InternalLoad(obj, data, param);
            }

            return (TObj)data.Obj;
        }

        public void LoadObjs<TObj>(IEnumerable<BaseSaveData> datas, Func<BaseSaveData, TObj> objCreator = null, object param = null,
            Action<TObj> onAfterCreate = null) where TObj : ISavable
        {
            foreach (var data in datas)
            {
                LoadObj(data, objCreator, param, onAfterCreate);
            }
        }

        
        /// <summary>
        /// 仅在LoadObj后生效，加载顺序与依赖图有关。
        /// </summary>
        public BaseSaveData GetData(ISavable obj)
        {
            if (obj == null) return null;
            // Only this context's own object is answered directly; any other object is looked up
            // in the root's dictionary.
            if (obj == Obj) return Data;

            return ContextDict.TryGetValue(obj, false)?.Data;
        }

        public void GetData<TData>(ISavable obj, out TData data) where TData : BaseSaveData
        {
            data = (TData)GetData(obj);
        }
    }


    public class SaveContext : BaseSLContext
    {
        public new SaveContext RootContext => (SaveContext)base.RootContext;


        public static BaseSaveData SaveToData(ISavable rootObj, object param = null)
        {
            var context = SimplePools.Spawn<SaveContext>();
            context.InternalSave(rootObj, param);
            context.InvokeLateEvent();
            // Data is read before despawning because OnDespawn sets it to null and also clears the
            // data's Obj, so the caller receives unbound data.
            var data = context.Data;
            context.DespawnSubContexts();
            SimplePools.Despawn(context);
            return data;
        }


        private void InternalSave(ISavable obj, object param)
        {
            Param = param;
            Obj = obj ?? throw new NullReferenceException(nameof(obj));

            // Each save creates a fresh data instance, which needs a public parameterless
            // constructor on SaveDataType.
            Data = (BaseSaveData)Activator.CreateInstance(obj.SaveDataType);

            // Registering before SaveData runs lets a cycle back to this object return this same
            // data instead of recursing.
            ContextDict.Add(obj, this); 
            ((ISaveDataInternal)Data).SaveData(this, obj);
        }

        private void InvokeLateEvent()
        {
            foreach (BaseSLContext context in ContextDict.Values)
            {
                ((ISaveDataInternal)context.Data).LateSaveData((SaveContext)context);
            }
        }


        /// <summary>
        /// An object that was already saved returns its existing data object. With IsReference
        /// JSON, shared objects are therefore written once and referenced elsewhere.
        /// </summary>
        public BaseSaveData SaveData(ISavable obj, object param = null)
        {
            if (obj == null) return null;
            if (obj == Obj) return Data;

            if (!ContextDict.TryGetValue(obj, out BaseSLContext ctx))
            {
                var saveCtx = SimplePools.Spawn<SaveContext>(RootContext);
                saveCtx.InternalSave(obj, param);
                ctx = saveCtx;
            }

            return ctx.Data;
        }

        public void SaveData<TData>(ISavable obj, out TData data, object param = null) where TData : BaseSaveData
        {
            data = (TData)SaveData(obj, param);
        }


        public IEnumerable<BaseSaveData> SaveDatas(IEnumerable<ISavable> objs, object param = null)
        {
            // Select is lazy. Nothing is saved until the result is enumerated, and that has to
            // happen before the root context is despawned.
            return objs.Select(obj => SaveData(obj, param));
        }

        public void SaveDatas<TData>(IEnumerable<ISavable> objs, ICollection<TData> datas, object param = null)
            where TData : BaseSaveData
        {
            // datas is cleared first, then holds one entry per object in input order. The cast
            // throws if any object's data is not a TData.
            datas.Clear();

            foreach (var obj in objs) datas.Add((TData)SaveData(obj, param));
        }
    }
}
