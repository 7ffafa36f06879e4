/*
 * Base component for pooled performance objects. Spawn takes an instance from UnityPools, stores
 * the performer, perform and setting, and places the instance under an anchor with an optional
 * offset. Spawning and despawning through IPoolItem register and unregister it in a static Guid
 * lookup. Unity's Update advances a private Updater with time scaled by the performer and hands it
 * this object as its IUpdatable target. OnUpdate counts down DespawnCountDown and despawns when
 * time runs out, when the object is disabled or when its performer is gone. Despawn clears the
 * references and the countdown before the instance is reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.PoolSystem;
using Utility.UpdaterSystem;
using Utility.Random;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 表现物体
    /// </summary>
    [DisallowMultipleComponent]
    public abstract class PerformObject : UnityPoolItemComponent, IPerformObjectInternal, IPoolItem, IGuid, IUpdatable
    {
        public GuidRef<Performer> PerformerRef { get; protected set; }

        public GuidRef<Perform> PerformRef { get; protected set; }

        public IPerformObjectSetting Setting { get; protected set; }

        /// <summary>
        /// Infinity means no timed despawn; a finite value is reduced by each update's context.dt.
        /// </summary>
        public float DespawnCountDown { get; set; } = float.PositiveInfinity;

        public IReadOnlyCollection<PosRef> Targets => PerformRef.Obj?.TargetList;

        public virtual bool EnableVFX => PerformerRef.Obj?.EnableVFX ?? false;

        public TimeData TimeData => m_updater.TimeData;

        public float TimeScale => PerformerRef.Obj?.TimeScale ?? 1;

        #region Spawn

        public static PerformObject Spawn(PerformObjectSpawnParam param)
        {
            PerformObject po = UnityPools.Spawn<PerformObject>(param.prefab.gameObject);
            po.PerformerRef = GuidUtility.IdRef<Performer>(param.performer);
            po.PerformRef = GuidUtility.IdRef<Perform>(param.perform);
            po.Setting = param.setting;
            po.DespawnCountDown = param.despawnCountDown;
            if (param.setting is PerformVFXSetting vfxSetting)
            {
                po.transform.ResetToParent(param.anchor, vfxSetting.StayWithAnchor);
                if (!vfxSetting.EnableSpawnOffset)
                {
                    return po;
                }

                // Offsets apply after parenting. Constant adds a world-space vector, and Relative
                // spreads SpawnOffset along the object's own right, up and forward axes. Spherical
                // picks a random point within OffsetRange, and Circular picks one within a disc of
                // radius OffsetRange with SpawnOffset as its normal.
                switch (vfxSetting.SpawnOffsetType)
                {
                    case OffsetTypes.Constant:
                        po.transform.position += vfxSetting.SpawnOffset;
                        break;
                    case OffsetTypes.Relative:
                        po.transform.position += po.transform.right * vfxSetting.SpawnOffset.x +
                                                 po.transform.up * vfxSetting.SpawnOffset.y +
                                                 po.transform.forward * vfxSetting.SpawnOffset.z;
                        break;
                    case OffsetTypes.Spherical:
                        po.transform.position += po.SphericalOffset(vfxSetting.OffsetRange);
                        break;
                    case OffsetTypes.Circular:
                        po.transform.position += po.CircularOffset(vfxSetting.OffsetRange, vfxSetting.SpawnOffset);
                        break;
                }
            }
            else
            {
                // Settings other than VFX pass true where the VFX branch passes StayWithAnchor.
                po.transform.ResetToParent(param.anchor, true);
            }

            return po;
        }

        /// <summary>
        /// Spawns a child of another perform object. It inherits the master's performer, perform
        /// and countdown, gets no setting, and is placed under the master's transform, with attach
        /// passed on to ResetToParent.
        /// </summary>
        public static PerformObject Spawn(PerformObject master, PerformObject prefab, bool attach)
        {
            PerformObject po = UnityPools.Spawn<PerformObject>(prefab.gameObject);
            po.PerformerRef = master.PerformerRef;
            po.PerformRef = master.PerformRef;
            po.Setting = null;
            po.DespawnCountDown = master.DespawnCountDown;
            po.transform.ResetToParent(master.transform, attach);
            return po;
        }

        #endregion

        #region Refer

        /// <summary>
        /// Shared by all instances; it holds only spawned objects, keyed by Id.
        /// </summary>
        private static readonly Dictionary<Guid, PerformObject> objDict = new Dictionary<Guid, PerformObject>();

        public static PerformObject GetObj(Guid id)
        {
            return objDict.TryGetValue(id);
        }

        private readonly Updater m_updater = new Updater();

        private void Update()
        {
            // Example: deltaTime 0.02 with a performer TimeScale of 0.5 advances 0.01; with no
            // performer, the scale falls back to 1.
            m_updater.Update(Time.deltaTime * TimeScale);
            m_updater.UpdateTarget(this);
        }

        void IPoolItem.OnSpawn(PoolEventContext context)
        {
            OnSpawn(context);
            // Registration comes after the subclass hook, while unregistering on despawn comes
            // before it.
            objDict[Id] = this;
        }

        void IPoolItem.OnDespawn(PoolEventContext context)
        {
            objDict.Remove(Id);
            OnDespawn(context);

            PerformRef = default;
            PerformerRef = default;
            Setting = null;
            DespawnCountDown = float.PositiveInfinity;

            m_updater.ResetTime();
        }

        void IPerformObjectInternal.OnPerformerTimePoint(Perform perform, string timePoint)
        {
            OnPerformerTimePoint(perform, timePoint);
        }

        void IPerformObjectInternal.OnPerformerEvent(string eventKey)
        {
            OnPerformerEvent(eventKey);
        }

        bool IUpdatable.KeepUpdate => enabled;
        float IUpdatable.TimeScale => TimeScale;
        TimeData IUpdatable.TimeData => null;
        void IUpdatable.OnStart(UpdateContext context)
        {
            OnStart();
        }

        void IUpdatable.OnUpdate(UpdateContext context)
        {
            DespawnCountDown -= context.dt;
            // Example: a countdown of 1.5 despawns the object once the summed context.dt reaches
            // 1.5; returning here skips the subclass OnUpdate for that frame.
            if (DespawnCountDown <= 0 || !enabled || !PerformerRef.Obj)
            {
                Despawn();
                return;
            }
            OnUpdate(context);
        }

        /// <summary>
        /// 表演者触发了时间点
        /// </summary>
        protected virtual void OnPerformerTimePoint(Perform perform, string timePoint) { }

        /// <summary>
        /// 表演者触发了事件
        /// </summary>
        protected virtual void OnPerformerEvent(string eventKey) { }


        protected virtual void OnUpdate(UpdateContext context) { }

        /// <summary>
        /// 每次启用之后的第一帧执行
        /// </summary>
        protected virtual void OnStart() { }

        #endregion

        #region Offset

        /// <summary>
        /// 在以该物体的变换组件为局部坐标原点的球坐标系中在指定球体积内随机选取一个点，并转换为右手系笛卡尔空间坐标
        /// </summary>
        public Vector3 SphericalOffset(float radius)
        {
            // The three values are drawn as rho in 0..radius, phi in 0..π and theta in 0..2π, then
            // converted.
            float rho = RandomExtension.GetFloat(SystemRandom.Inst, 0, radius);
            float phi = RandomExtension.GetFloat(SystemRandom.Inst, 0, Mathf.PI);
            float theta = RandomExtension.GetFloat(SystemRandom.Inst, 0, Mathf.PI * 2);
            return new Vector3(rho, phi, theta).SphericalToRectangular();
        }

        /// <summary>
        /// 在局部坐标系xz平面上的以给定的up为法向量的圆环内随机选取一个点，并转换为右手系笛卡尔空间坐标
        /// </summary>
        public Vector3 CircularOffset(float radius, Vector3 up)
        {
            float rho = RandomExtension.GetFloat(SystemRandom.Inst, 0, radius);
            float theta = RandomExtension.GetFloat(SystemRandom.Inst, 0, Mathf.PI * 2);
            Vector2 coord = new Vector2(rho, theta).PolarToRectangular();
            // A zero normal falls back to world up. A normal parallel to world up makes the first
            // cross product zero, so right falls back to world right and forward works out to
            // world −z.
            up = up.magnitude > 0 ? up : Vector3.up;
            Vector3 right = Vector3.Cross(Vector3.up, up).normalized;
            right = right.magnitude > 0 ? right : Vector3.right;
            // Forward is built from the normal and right, so the ring lies across the normal.
            Vector3 forward = Vector3.Cross(up, right).normalized;
            forward = forward.magnitude > 0 ? forward : Vector3.forward;
            // The polar point's x and y components are laid along right and forward.
            return right * coord.x + forward * coord.y;
        }

        #endregion
    }
}
