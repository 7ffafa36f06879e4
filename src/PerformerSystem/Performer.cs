/*
 * Drives a pooled animated object from a shared setting asset while keeping per-instance state for
 * poses, actions, timed state performs, spawned VFX objects and temporary material swaps. Awake
 * builds one anim perform for each Action or Pose entry in the setting and creates the state and
 * VFX collections. Poses and actions are chosen by writing integer parameters and triggers to all
 * listed animators; the anim performs then call back through IPerformerInternal, which records
 * CurrentAction and runs the enter and exit hooks. Each frame the private updater is advanced by
 * delta time multiplied by TimeScale, and OnUpdate runs the task updater and then counts down the
 * state performs. OnDespawn restores swapped materials, drops pending tasks, and exits or despawns
 * everything so the instance can be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using Utility.DataStructure;
using Utility.DataStructure.SmartCollection;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.UpdaterSystem;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// The component that executes performance. Components of same type share the same settings, but have independent states.
    /// </summary>
    public class Performer : UnityPoolItemComponent, IPerformerInternal, IUpdatable
    {
        /// <summary>
        /// Create an instance using a setting
        /// </summary>
        public static Performer Spawn(PerformerSetting setting)
        {
            // Instances come from the pool keyed by the setting's prefab, so the returned
            // component may be a reused one, which OnSpawn brings back to the default pose.
            return UnityPools.Spawn<Performer>(setting.Prefab);
        }

        #region Setting

        /// <summary>
        /// Serialized reference to the setting asset; Setting reads it on each access, so Awake and
        /// every key-based API below depend on it being assigned.
        /// </summary>
        [SerializeField] private PerformerSettingObject settingObj;

        public PerformerSetting Setting => settingObj.GetSetting();

        /// <summary>
        /// Write-only entry through which the performer system's internal code assigns the setting
        /// object.
        /// </summary>
        PerformerSettingObject IPerformerInternal.SettingObj { set => settingObj = value; }

        public virtual bool EnableVFX { get; protected set; } = true;

        #endregion

        #region Animators

        /// <summary>
        /// Animators driven together: every pose, action and speed change writes the same parameter
        /// names (PoseIndex, NextActionIndex, NextActionTrigger, ExitActionTrigger, AnimSpeed) to
        /// each entry.
        /// </summary>
        [SerializeField]
        private List<Animator> animatorList = new List<Animator>();

        List<Animator> IPerformerInternal.AnimatorList => animatorList;

        #endregion

        #region Performs

        /// <summary>
        /// Filled once in Awake with one anim perform per Action or Pose setting, keyed by setting
        /// key; state performs are not kept here but spawned on demand by the state collection.
        /// </summary>
        protected readonly Dictionary<string, AnimPerform> m_animPerformDict = new Dictionary<string, AnimPerform>();

        /// <summary>
        /// Called as an anim perform starts. Entering an action makes it CurrentAction; entering a
        /// pose clears CurrentAction, so IsInAction reports false once the animator is back in a
        /// pose. A type other than Action or Pose throws.
        /// </summary>
        void IPerformerInternal.OnEnterAnimPerform(AnimPerform perform)
        {
            switch (perform.Setting.Type)
            {
                case PerformSetting.Types.Action:
                    CurrentAction = perform;
                    OnEnterAction(perform);
                    break;
                case PerformSetting.Types.Pose:
                    CurrentAction = null;
                    OnEnterPose(perform);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Exiting clears neither CurrentAction nor CurrentPose; CurrentAction only changes when a
        /// pose reports entering or the instance is despawned.
        /// </summary>
        void IPerformerInternal.OnExitAnimPerform(AnimPerform perform)
        {
            switch (perform.Setting.Type)
            {
                case PerformSetting.Types.Action:
                    OnExitAction(perform);
                    break;
                case PerformSetting.Types.Pose:
                    OnExitPose(perform);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The subclass hook runs before the spawned objects are told; entries whose object no
        /// longer exists yield null and are skipped by the null-conditional call.
        /// </summary>
        void IPerformerInternal.OnTimePoint(Perform perform, string timePoint)
        {
            OnTimePoint(perform, timePoint);
            // Spawned objects hear the performer's time points, as they hear its events.
            foreach (var objRef in m_vfxCollection)
            {
                ((IPerformObjectInternal)objRef.Obj)?.OnPerformerTimePoint(perform, timePoint);
            }
        }

        /// <summary>
        /// These explicit implementations forward internal calls to protected virtual methods, so a
        /// subclass changes sound, VFX and material handling by overriding the virtuals rather than
        /// the interface members.
        /// </summary>
        void IPerformerInternal.PlaySFX(PerformSFXSetting sfx) => PlaySFX(sfx);

        VFXPerformObject IPerformerInternal.SpawnVFX(Perform perform, PerformVFXSetting vfx) => SpawnVFX(perform, vfx);

        void IPerformerInternal.DespawnVFX(PerformVFXSetting vfx) => DespawnVFX(vfx);

        void IPerformerInternal.ReplaceMaterial(Perform perform, PerformMaterialSetting material) => ReplaceMaterial(perform, material);

        void IPerformerInternal.ReReplaceMaterial(PerformMaterialSetting material) => ReReplaceMaterial(material);
        
        #endregion

        #region Updates

        /// <summary>
        /// The IUpdatable members map onto protected members, so subclasses can override
        /// KeepUpdate, OnStart and OnUpdate without touching the interface.
        /// </summary>
        bool IUpdatable.KeepUpdate => KeepUpdate;
        float IUpdatable.TimeScale => TimeScale;
        TimeData IUpdatable.TimeData => TimeData;
        void IUpdatable.OnStart(UpdateContext context) => OnStart(context);
        void IUpdatable.OnUpdate(UpdateContext context) => OnUpdate(context);
        
        #endregion

        /// <summary>
        /// Reported to the updater through IUpdatable; the base implementation always returns true.
        /// </summary>
        protected virtual bool KeepUpdate => true;

        #region Life Cycle

        protected override void OnSpawn(PoolEventContext context)
        {
            base.OnSpawn(context);
            // A spawned instance goes back to the default pose, so a reused instance does not keep a
            // pose from its last use.
            if (Setting?.DefaultPose != null)
                EnterPose(Setting.DefaultPose);
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            // Reset materials
            foreach (var kv1 in m_originalMaterials)
            {
                var renderer = kv1.Key.GetComponent<Renderer>();
                if (renderer)
                {
                    var materials = renderer.sharedMaterials;
                    // Copies only as many slots as both arrays have, so a renderer whose material
                    // count changed is not overrun; e.g. 3 recorded materials and 2 current slots
                    // restore slots 0 and 1.
                    var count = Math.Min(m_originalMaterials[kv1.Key].Count, materials.Length);
                    for (var i = 0; i < count; i++)
                    {
                        materials[i] = m_originalMaterials[kv1.Key][i];
                    }
                    renderer.sharedMaterials = materials;
                }
            }
            // The swap records and the pending tasks, timed material restores among them, are
            // dropped together, so no old task restores a swap made after the instance is reused.
            m_originalMaterials.Clear();
            TaskUpdater.Clear();
            
            base.OnDespawn(context);
            
            // ExitAction only writes animator parameters and a trigger. Setting TimeScale and
            // AnimSpeed back to 1 pushes an AnimSpeed of 1 to the animators when the old value
            // differed.
            ExitAction();
            TimeScale = 1;
            AnimSpeed = 1;
            m_statePerformCollection.ExitAll();
            // DespawnAll also clears the collection, so no references from this use are carried
            // into the next one.
            m_vfxCollection.DespawnAll();
            CurrentAction = null;
            CurrentPose = null;
        }

        /// <summary>
        /// Creates both collections and looks up the AudioSource used by PlaySFX before any update,
        /// VFX spawn or sound can run. Dictionary.Add throws if two Action or Pose settings share a
        /// key.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_statePerformCollection = new StateCollection(this);
            m_vfxCollection = new VFXCollection(this);
            m_audioSource = GetComponent<AudioSource>();

            // Spawn performs
            foreach (var performSetting in Setting.Performs)
            {
                switch (performSetting.Type)
                {
                    case PerformSetting.Types.Action:
                    case PerformSetting.Types.Pose:
                        // The spawned perform is cast to AnimPerform, which relies on Action and
                        // Pose settings producing that type; State settings are skipped because
                        // the state collection spawns them on demand, possibly several at once.
                        m_animPerformDict.Add(performSetting.Key, (AnimPerform) Perform.Spawn(this, performSetting));
                        break;
                    case PerformSetting.Types.State:
                    default:
                        break;
                }
            }
        }

        private void Start()
        {
            // The same default pose is entered in Start, OnEnable and OnSpawn, so the pose is set
            // whichever of these runs first.
            if (Setting?.DefaultPose != null)
                EnterPose(Setting.DefaultPose);
        }

        /// <summary>
        /// Each instance owns its updater, so its time can be scaled independently of other
        /// performers.
        /// </summary>
        private readonly Updater m_updater = new Updater();

        private void Update()
        {
            // Driven like PerformObject.Update: local time is scaled by TimeScale.
            m_updater.Update(Time.deltaTime * TimeScale);
            m_updater.UpdateTarget(this);
        }

        private void OnEnable()
        {
            if (Setting?.DefaultPose != null)
                EnterPose(Setting.DefaultPose);
        }

        #endregion

        #region Perform

        /// <summary>
        /// Called when entering a pose
        /// </summary>
        protected virtual void OnEnterPose(AnimPerform perform) {}
        
        /// <summary>
        /// Called when exiting a pose
        /// </summary>
        protected virtual void OnExitPose(AnimPerform perform) {}
        
        /// <summary>
        /// Called when entering an action
        /// </summary>
        protected virtual void OnEnterAction(AnimPerform perform) {}
        
        /// <summary>
        /// Called when exiting an action
        /// </summary>
        protected virtual void OnExitAction(AnimPerform perform) {}
        
        /// <summary>
        /// Called when an event excuted
        /// </summary>
        protected virtual void OnEvent(string eventKey) {}

        /// <summary>
        /// Called when current animation reaches a time point.
        /// For animation playback rate other than x1, the length of animation in seconds is scaled inversely with the
        /// playback rate.
        /// e.g. Time scale is 0.5, the length of animation is 10.0 seconds, then the time point
        ///      at 5.0 seconds is actually at the 0.25 seconds from the beginning of the animation when playback.
        /// </summary>
        protected virtual void OnTimePoint(Perform perform, string timePoint) {}

        #endregion

        #region VFX

        /// <summary>
        /// Spawns an VFX object
        /// </summary>
        /// <param name="perform">The perform that spawns the VFX</param>
        /// <param name="vfx">Setting of VFX</param>
        /// <returns>Spawned VFX object</returns>
        protected virtual VFXPerformObject SpawnVFX(Perform perform, PerformVFXSetting vfx) => m_vfxCollection.Spawn(perform, vfx);

        /// <summary>
        /// Despawns all VFX objects with the same setting
        /// </summary>
        protected virtual void DespawnVFX(PerformVFXSetting vfx) => m_vfxCollection.DespawnBySetting(vfx);

        /// <summary>
        /// Replaces material of a renderer
        /// </summary>
        protected virtual void ReplaceMaterial(Perform perform, PerformMaterialSetting material)
        {
            // The anchor is looked up by path and falls back to the performer root when
            // GetTransform returns null, as it does for a null path.
            var anchor = GetTransform(material.SpawnAnchor) ?? transform;
            var renderer = anchor.GetComponent<Renderer>();
            if (renderer)
            {
                // Originals are recorded only on the first swap for an anchor, so swaps stacked on
                // the same renderer still restore to the materials from before any swap.
                if (!m_originalMaterials.ContainsKey(anchor))
                    m_originalMaterials.Add(anchor, renderer.sharedMaterials.ToList());
                // The slot index is clamped into the renderer's range; e.g. Index 5 on a renderer
                // with 3 slots replaces slot 2, and a negative index replaces slot 0.
                var index = NumberEX.Clamp(material.Index, 0, renderer.sharedMaterials.Length - 1);
                // sharedMaterials returns an array copy, so the edited array must be assigned back
                // for the change to apply.
                var materials = renderer.sharedMaterials;
                materials[index] = material.Material;
                renderer.sharedMaterials = materials;

                // Only ByTime swaps schedule a restore: the task waits DespawnTime on TaskUpdater,
                // which OnUpdate advances, then calls ReReplaceMaterial. Other despawn types stay
                // until ReReplaceMaterial is called through the internal interface or the instance
                // is despawned.
                if (material.DespawnType == PerformVFXSetting.DespawnTypes.ByTime)
                {
                    var task = Tasks.WaitTime(material.DespawnTime);
                    task.E_OnSuccess.Add(() => ReReplaceMaterial(material));
                    TaskUpdater.Add(task);
                }
            }
        }
        
        /// <summary>
        /// Change back material
        /// </summary>
        protected virtual void ReReplaceMaterial(PerformMaterialSetting material)
        {
            // Restores all recorded slots of the anchor, not only the slot this setting replaced,
            // and removes the record, so a second call, or a call for an anchor with no record,
            // changes nothing.
            var anchor = GetTransform(material.SpawnAnchor) ?? transform;
            var renderer = anchor.GetComponent<Renderer>();
            if (renderer && m_originalMaterials.ContainsKey(anchor))
            {
                var materials = renderer.sharedMaterials;
                var count = Math.Min(m_originalMaterials[anchor].Count, materials.Length);
                for (var i = 0; i < count; i++)
                {
                    materials[i] = m_originalMaterials[anchor][i];
                }
                renderer.sharedMaterials = materials;
                m_originalMaterials.Remove(anchor);
            }
        }
        
        #endregion

        #region SFX
        /// <summary>
        /// Fetched in Awake; PlaySFX uses PlayOneShot on it, so overlapping clips do not cut each
        /// other off.
        /// </summary>
        private AudioSource m_audioSource;

        protected virtual void PlaySFX(PerformSFXSetting sfx) => m_audioSource.PlayOneShot(sfx.AudioClip);

        #endregion

        #region Updaters

        /// <summary>
        /// Holds timed work such as material restores; advanced from OnUpdate and cleared in
        /// OnDespawn, so tasks from one use never run in the next.
        /// </summary>
        public TaskUpdater TaskUpdater { get; } = new TaskUpdater();
        /// <summary>
        /// Path-to-transform cache filled by GetTransform; it keeps entries, including null
        /// results, for the life of the component, across pool reuse.
        /// </summary>
        protected readonly Dictionary<string, Transform> m_transformDict = new Dictionary<string, Transform>();
        protected TimeData TimeData { get; } = new TimeData();

        protected virtual void OnStart(UpdateContext context)
        {}
        
        /// <summary>
        /// Tasks are advanced before states; state lifetimes count down by context.dt, and states
        /// that reach zero are exited in the same call.
        /// </summary>
        protected virtual void OnUpdate(UpdateContext context)
        {
            context.Update(TaskUpdater);
            m_statePerformCollection.Update(context.dt);
        }

        private float m_timeScale = 1f;

        /// <summary>
        /// Time scale of performs.
        /// </summary>
        public float TimeScale
        {
            get => m_timeScale;
            set
            {
                // Changes of .005 or less are ignored, e.g. going from 1 to 1.004 keeps 1, so
                // animators are not rewritten for tiny changes. TimeScale scales both the update
                // delta in Update and the animator speed through ActualAnimSpeed.
                var newValue = NumberEX.NonNegative(value);
                if (Math.Abs(newValue - m_timeScale) > .005f)
                {
                    m_timeScale = newValue;
                    foreach (var animator in animatorList)
                    {
                        if (animator)
                            animator.SetFloat("AnimSpeed", ActualAnimSpeed);
                    }
                }
            }
        }

        private float m_animSpeed = 1f;

        /// <summary>
        /// Animation playback rate
        /// </summary>
        public float AnimSpeed
        {
            get => m_animSpeed;
            set
            {
                // Unlike TimeScale, any exact change is applied. Both setters write the product to
                // the animators, e.g. AnimSpeed 2 with TimeScale 0.5 gives an AnimSpeed parameter
                // of 1.
                var newValue = NumberEX.NonNegative(value);
                if (m_animSpeed != newValue)
                {
                    m_animSpeed = newValue;
                    foreach (var animator in animatorList)
                    {
                        animator.SetFloat("AnimSpeed", ActualAnimSpeed);
                    }
                }
            }
        }
        
        /// <summary>
        /// Actual playback rate determined by <see cref="AnimSpeed"/> and <see cref="TimeScale"/>
        /// </summary>
        public float ActualAnimSpeed => AnimSpeed * TimeScale;
        
        #endregion
        
        #region APIs

        /// <summary>
        /// Get perform object by key.
        /// </summary>
        public AnimPerform GetAnimPerform(string key) => m_animPerformDict.TryGetValue(key);

        /// <summary>
        /// Is the perform of this key active
        /// </summary>
        public bool IsAnimPerformActive(string key) => GetAnimPerform(key)?.IsActive ?? false;

        #region Anim Performs

        #region Pose

        /// <summary>
        /// Set by EnterPose from the anim perform dictionary, so it is null if the pose key has no
        /// anim perform; reset to null on despawn.
        /// </summary>
        public AnimPerform CurrentPose { get; private set; }

        /// <summary>
        /// The pose is selected by the setting's index within this performer's setting, written as
        /// PoseIndex. CurrentPose changes at once, while the pose enter hook and the clearing of
        /// CurrentAction come later through OnEnterAnimPerform.
        /// </summary>
        public void EnterPose(PerformSetting setting)
        {
            if (setting.Type != PerformSetting.Types.Pose)
                throw new Exception($"perform is not a pose: " + setting.Key);
            
            var index = Setting.GetPerformIndex(setting);
            foreach(var animator in animatorList)
                animator.SetInteger("PoseIndex", index);
            CurrentPose = GetAnimPerform(setting.Key);
        }

        /// <summary>
        /// Throws for a key missing from the setting, and the overload above throws again if the
        /// setting is not a Pose.
        /// </summary>
        public void EnterPose(string key)
        {
            if (!Setting.PerformDict.TryGetValue(key, out var setting))
                throw new Exception("Cannot find PerformSetting: " + key);
            EnterPose(setting);
        }

        /// <summary>
        /// True when, for any known key, every animator's PoseIndex equals that key's index;
        /// unknown keys are skipped. With an empty animator list, any known key counts as a match.
        /// </summary>
        public bool IsInPose(params string[] keys)
        {
            foreach (var key in keys)
            {
                if (Setting.PerformDict.TryGetValue(key, out var setting))
                {
                    var res = true;
                    var index = Setting.GetPerformIndex(setting);
                    foreach(var animator in animatorList)
                    {
                        var idx = animator.GetInteger("PoseIndex");
                        res &= (index == idx);
                    }
                    if (res) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks only that every key exists in the setting, not that it is a pose; an empty key
        /// list gives true.
        /// </summary>
        public bool ContainsPose(params string[] keys)
        {
            foreach (var key in keys)
            {
                if (!Setting.PerformDict.TryGetValue(key, out var setting))
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// The default index is passed through unchanged to the setting's GetAnimationLength, which
        /// decides what it selects.
        /// </summary>
        public float GetPoseLength(string key, int index = -1)
        {
            if (!Setting.PerformDict.TryGetValue(key, out var setting))
                throw new Exception("Cannot find PerformSetting: " + key);
            return setting.GetAnimationLength(index);
        }
        #endregion

        #region Action
        /// <summary>
        /// Changed only by OnEnterAnimPerform and OnDespawn, not by EnterAction, so it updates when
        /// the animator's action actually starts.
        /// </summary>
        public AnimPerform CurrentAction { get; private set; }

        /// <summary>
        /// ResetTrigger before SetTrigger drops a trigger still pending from an earlier call, so
        /// repeated calls leave a single pending trigger; NextActionIndex tells the animator which
        /// action to play.
        /// </summary>
        public void EnterAction(PerformSetting setting)
        {
            if (setting.Type != PerformSetting.Types.Action)
                throw new Exception("perform is not an action or pose: " + setting.Key);
            
            var index = Setting.GetPerformIndex(setting);
            foreach(var animator in animatorList)
            {
                animator.SetInteger("NextActionIndex", index);
                animator.ResetTrigger("NextActionTrigger");
                animator.SetTrigger("NextActionTrigger");
            }
        }
        
        public void EnterAction(string key)
        {
            if (!Setting.PerformDict.TryGetValue(key, out var setting))
                throw new Exception("Cannot find PerformSetting: " + key);
            EnterAction(setting);
        }

        /// <summary>
        /// Sends the exit trigger with NextActionIndex -1. CurrentAction is left as is; it is
        /// cleared when a pose reports entering.
        /// </summary>
        public void ExitAction()
        {
            foreach(var animator in animatorList)
            {
                animator.SetInteger("NextActionIndex", -1);
                animator.ResetTrigger("ExitActionTrigger");
                animator.SetTrigger("ExitActionTrigger");
            }
        }
        
        /// <summary>
        /// Compares keys against CurrentAction, unlike IsInPose, which reads animator parameters;
        /// false when no action is current.
        /// </summary>
        public bool IsInAction(params string[] keys)
        {
            foreach (var key in keys)
            {
                if (CurrentAction?.Setting.Key == key) return true;
            }

            return false;
        }

        /// <summary>
        /// Same check as ContainsPose: every key must exist in the setting, whatever its type.
        /// </summary>
        public bool ContainsAction(params string[] keys)
        {
            foreach (var key in keys)
            {
                if (!Setting.PerformDict.TryGetValue(key, out var setting))
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Throws for an unknown key; otherwise the setting's GetAnimationLength gives the result.
        /// </summary>
        public float GetActionLength(string key, int index = -1)
        {
            if (!Setting.PerformDict.TryGetValue(key, out var setting))
                throw new Exception("Cannot find PerformSetting: " + key);
            return setting.GetAnimationLength(index);
        }
        #endregion

        #endregion

        #region State Performs

        /// <summary>
        /// Spawns an state perform
        /// </summary>
        /// <param name="setting">Perform setting</param>
        /// <param name="lifeTime">Manual life time count in seconds. Null if use default setting value</param>
        /// <returns>The entered perform</returns>
        public Perform EnterState(PerformSetting setting, float? lifeTime = null) => m_statePerformCollection.Enter(setting, lifeTime);

        /// <summary>
        /// Spawns an state perform
        /// </summary>
        /// <param name="key">Perform setting key</param>
        /// <param name="lifeTime">Manual life time count in seconds. Null if use default setting value</param>
        /// <returns>The entered perform</returns>
        public Perform EnterState(string key, float? lifeTime = null)
        {
            // Throws for an unknown key; the state collection then throws if the setting is not a
            // State.
            if (!Setting.PerformDict.TryGetValue(key, out var setting))
                throw new Exception("Cannot find PerformSetting: " + key);
            return m_statePerformCollection.Enter(setting, lifeTime);
        }

        /// <summary>
        /// Despawned an state perform
        /// </summary>
        public void ExitState(Perform perform) => m_statePerformCollection.Exit(perform);

        /// <summary>
        /// Despawned all states whoes setting is this setting
        /// </summary>
        public void ExitState(PerformSetting setting) => m_statePerformCollection.Exit(setting);

        /// <summary>
        /// Despawned al states whoes setting key is this key
        /// </summary>
        public void ExitState(string key)
        {
            if (!Setting.PerformDict.TryGetValue(key, out var setting))
                throw new Exception("Cannot find PerformSetting: " + key);
            
            // Unlike GetStateCount and IsInState by key, this throws when the key is missing from
            // the setting.
            m_statePerformCollection.Exit(setting);
        }

        /// <summary>
        /// Despawn all states
        /// </summary>
        public void ExitAllState() => m_statePerformCollection.ExitAll();

        public int GetStateCount()
        {
            return m_statePerformCollection.Count;
        }
        
        /// <summary>
        /// A null setting counts as 0, so the key-based overloads below give 0 whenever the key
        /// lookup yields null.
        /// </summary>
        public int GetStateCount(PerformSetting stateSetting)
        {
            if (stateSetting == null) return 0;
            return m_statePerformCollection.GroupBySetting.GetItemCount(stateSetting);
        }

        public int GetStateCount(string key)
        {
            var stateSetting = Setting.PerformDict.TryGetValue(key);
            return GetStateCount(stateSetting);
        }

        public bool IsInState(PerformSetting stateSetting)
        {
            return GetStateCount(stateSetting) > 0;
        }

        public bool IsInState(string key)
        {
            var stateSetting = Setting.PerformDict.TryGetValue(key);
            return GetStateCount(stateSetting) > 0;
        }

        /// <summary>
        /// True as soon as any key has at least one active state; an empty key list gives false.
        /// </summary>
        public bool IsInState(params string[] keys)
        {
            foreach (var key in keys)
            {
                if (IsInState(key)) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first state of the setting's group; with the Independent repeat mode there
        /// may be several, and only one is returned.
        /// </summary>
        public StatePerform GetState(PerformSetting stateSetting)
        {
            if (stateSetting == null) return null;
            return m_statePerformCollection.GroupBySetting[stateSetting].FirstOrDefault();
        }

        public StatePerform GetState(string key)
        {
            var stateSetting = Setting.PerformDict.TryGetValue(key);
            return GetState(stateSetting);
        }

        public IEnumerable<StatePerform> GetStates()
        {
            return m_statePerformCollection;
        }

        /// <summary>
        /// Gives null, not an empty sequence, for a null setting; otherwise the live group, which
        /// changes as states enter and exit.
        /// </summary>
        public IEnumerable<StatePerform> GetStates(PerformSetting stateSetting)
        {
            if (stateSetting == null) return null;
            return m_statePerformCollection.GroupBySetting[stateSetting];
        }

        public IEnumerable<StatePerform> GetStates(string key)
        {
            var stateSetting = Setting.PerformDict.TryGetValue(key);
            return GetStates(stateSetting);
        }

        private StateCollection m_statePerformCollection;
        /// <summary>
        /// Holds the live state performs and groups them by setting, so repeat rules, counts and
        /// exits work per setting.
        /// </summary>
        public class StateCollection : BaseSmartCollection<StatePerform>
        {
            public Grouped<PerformSetting> GroupBySetting { get; }
            private readonly Performer m_performer;

            public StateCollection(Performer performer)
            {
                m_performer = performer;
                GroupBySetting = GroupBy(p => p.Setting);
            }

            /// <summary>
            /// Adds first, so code run from OnEnter already finds the perform in the collection and
            /// in its group.
            /// </summary>
            private void InternalEnter(StatePerform perform, float lifeTime)
            {
                Add(perform);
                perform.OnEnter(lifeTime);
            }

            /// <summary>
            /// Removes first, so code run from OnExit no longer finds the perform in the
            /// collection.
            /// </summary>
            private void InternalExit(StatePerform perform)
            {
                Remove(perform);
                perform.OnExit();
            }

            /// <summary>
            /// Expired performs are gathered into a pooled buffer and exited after the loop,
            /// because exiting removes them from the collection being enumerated; the buffer is
            /// only taken when at least one perform has expired.
            /// </summary>
            public void Update(float dt)
            {
                Buffers.List<StatePerform> buffer = null;
                foreach (var perform in this)
                {
                    perform.OnUpdate(dt);
                    if (perform.LifeCountdown <= 0f)
                        (buffer ?? (buffer = Buffers.SpawnList<StatePerform>())).Add(perform);
                }

                if (buffer != null)
                {
                    foreach (var perform in buffer)
                        Exit(perform);
                    buffer.Dispose();
                }
            }

            public Perform Enter(PerformSetting setting, float? lifeTime = null)
            {
                if (setting.Type != PerformSetting.Types.State)
                    throw new Exception("Setting is not a state: " + setting.Key);

                // The lifetime is the given value or else the setting's DefaultLength; e.g. a null
                // lifeTime with DefaultLength 3 gives 3 seconds.
                float t = lifeTime ?? setting.DefaultLength;

                // EnterNew captures t and is called only after the next step, so it sees the
                // adjusted value, e.g. -1 already turned into infinity.
                Perform EnterNew()
                {
                    var perform = Perform.Spawn(m_performer, setting) as StatePerform;
                    InternalEnter(perform, t);
                    return perform;
                }

                // A negative lifetime means no end: infinity never reaches 0 in Update, so such a
                // state stays until it is exited explicitly.
                t = t < 0 ? float.PositiveInfinity : t;

                // The repeat mode applies only when a state of this setting is already active, and
                // it acts on the first one found. E.g. with 3 seconds left and t = 2, AddLength
                // gives 5, OverrideLength 2, TakeLongerLength 3 and TakeShorterLength 2.
                var group = GroupBySetting[setting];
                if (group.Count > 0)
                {
                    var existing = group.First();
                    switch (setting.StateRepeatMode)
                    {
                        case PerformSetting.StateRepeatModes.Reenter:
                            // The old state is exited, running its OnExit, before the new one is
                            // spawned and entered.
                            Exit(existing);
                            return EnterNew();
                        case PerformSetting.StateRepeatModes.Ignore:
                            return existing;
                        case PerformSetting.StateRepeatModes.Independent:
                            return EnterNew();
                        case PerformSetting.StateRepeatModes.AddLength:
                            existing.LifeCountdown += t;
                            return existing;
                        case PerformSetting.StateRepeatModes.OverrideLength:
                            existing.LifeCountdown = t;
                            return existing;
                        case PerformSetting.StateRepeatModes.TakeLongerLength:
                            existing.LifeCountdown = Mathf.Max(t, existing.LifeCountdown);
                            return existing;
                        case PerformSetting.StateRepeatModes.TakeShorterLength:
                            existing.LifeCountdown = Mathf.Min(t, existing.LifeCountdown);
                            return existing;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return EnterNew();
            }

            /// <summary>
            /// Exits every state of the setting and returns false when none exists. A single match
            /// goes through Exit(Perform); several are first copied into a pooled buffer, since
            /// each exit removes an item from the group being read.
            /// </summary>
            public bool Exit(PerformSetting perform)
            {
                var group = GroupBySetting[perform];
                var c = group.Count;
                switch (c)
                {
                    case 0: // Not found
                        return false;
                    case 1: // Found 1
                        return Exit((Perform) group.First());
                    default: // Found more then one
                        using (var buffer = Buffers.SpawnList<StatePerform>(group))
                        {
                            foreach (var item in buffer)
                                InternalExit(item);
                        }

                        return true;
                }
            }

            public bool Exit(Perform perform)
            {
                // Membership in the setting's group is checked first, so a perform that is not, or
                // no longer, in this collection is not exited a second time.
                if (!((IEnumerable<Perform>) GroupBySetting[perform.Setting]).Contains(perform))
                    return false;
                InternalExit(perform as StatePerform);
                return true;
            }

            public void ExitAll()
            {
                // Copies the collection into a pooled buffer first, because each exit removes from
                // the collection.
                using (var buffer = Buffers.SpawnList<StatePerform>(this))
                {
                    foreach (var perform in buffer)
                        InternalExit(perform);
                }
            }
        }

        #endregion
        #region Event
        /// <summary>
        /// Invokes an event
        /// </summary>
        /// <param name="eventKey">key identifying the event</param>
        public void InvokeEvent(string eventKey)
        {
            foreach (var anim in m_animPerformDict.Values)
            {
                // Events reach only active anim and state performs first, then the spawned
                // objects, then this component's OnEvent hook.
                if (anim.IsActive)((IPerformInternal)anim).OnEvent(eventKey);
            }
            foreach (var state in m_statePerformCollection)
            {
                if (state.IsActive)((IPerformInternal)state).OnEvent(eventKey);
            }
            // Spawned objects are not filtered by activity; entries whose object no longer exists
            // give null and are skipped.
            foreach (var objRef in m_vfxCollection)
            {
                ((IPerformObjectInternal)objRef.Obj)?.OnPerformerEvent(eventKey);
            }
            OnEvent(eventKey);
        }

        #endregion

        /// <summary>
        /// A null path gives null, which callers turn into the performer root. Each FindDescendant
        /// result is cached per path, null included, and the cache is never cleared, so later
        /// hierarchy changes under a cached path are not picked up.
        /// </summary>
        public Transform GetTransform(string path)
        {
            if (path == null) return null;
            if (!m_transformDict.TryGetValue(path, out var t))
            {
                t = transform.FindDescendant(path);
                m_transformDict[path] = t;
            }
            return t;
        }
        #endregion

        #region Inter Collections

        /// <summary>
        /// A collection of perform objects
        /// </summary>
        public abstract class PerformObjectCollection : BaseSmartCollection<GuidRef<PerformObject>>
        {
            protected readonly Performer performer;
            /// <summary>
            /// Groups stored references by the setting of the object they point to; a reference
            /// whose object is gone falls under a null setting.
            /// </summary>
            public Grouped<IPerformObjectSetting> GroupBySetting { get; }

            protected PerformObjectCollection(Performer performer)
            {
                this.performer = performer;
                GroupBySetting = GroupBy(GetSetting);

                // Unity's bool conversion treats destroyed objects as missing, so references to
                // them map to a null setting.
                IPerformObjectSetting GetSetting(GuidRef<PerformObject> objRef)
                {
                    var obj = objRef.Obj;
                    if (!obj) return null;
                    return obj.Setting;
                }
            }

            /// <summary>
            /// Takes the prefab and despawn countdown from the setting and the anchor resolved by
            /// the caller.
            /// </summary>
            protected PerformObjectSpawnParam CreateParam(Perform perform, IPerformObjectSetting setting, Transform anchor)
            {
                return new PerformObjectSpawnParam
                {
                    performer = performer,
                    perform = perform,
                    setting = setting,
                    prefab = setting.Prefab,
                    anchor = anchor,
                    despawnCountDown = setting.DespawnCountDown,
                };
            }

            /// <summary>
            /// The collection keeps the reference from IdRef rather than the object; the cast to T
            /// throws if the spawned object is of another type.
            /// </summary>
            protected T SpawnObj<T>(PerformObjectSpawnParam param) where T : PerformObject
            {
                var obj = PerformObject.Spawn(param);
                Add(obj.IdRef());
                return (T) obj;
            }
            
            /// <summary>
            /// Despawns all objects by setting
            /// </summary>
            public void DespawnBySetting(IPerformObjectSetting setting)
            {
                // Despawns and removes every reference in the setting's group, then calls
                // RemoveAllInvalid on the grouping.
                var nodes = GroupBySetting[setting];
                if (nodes.Count > 0)
                {
                    foreach (var objRef in nodes)
                        objRef.Obj?.Despawn();
                    nodes.RemoveAll();
                }
                GroupBySetting.RemoveAllInvalid();
            }

            /// <summary>
            /// Despawns all objects
            /// </summary>
            public void DespawnAll()
            {
                foreach (var objRef in this)
                {
                    objRef.Obj?.Despawn();
                }
                Clear();
            }
        }
        
        /// <summary>
        /// A collection of VFX objects
        /// </summary>
        public class VFXCollection : PerformObjectCollection
        {
            public VFXCollection(Performer performer) : base(performer)
            {}

            /// <summary>
            /// Spawns an VFX object
            /// </summary>
            /// <param name="perform">The Perform that spawns the VFX object</param>
            /// <param name="setting">The VFX setting</param>
            public VFXPerformObject Spawn(Perform perform, PerformVFXSetting setting)
            {
                // The anchor falls back to the performer root when SpawnAnchor does not resolve to
                // a transform.
                var anchor = performer.GetTransform(setting.SpawnAnchor) ?? performer.transform;
                var param = CreateParam(perform, setting, anchor);
                return SpawnObj<VFXPerformObject>(param);
            }
        }
        /// <summary>
        /// Created in Awake together with the state collection.
        /// </summary>
        private VFXCollection m_vfxCollection;
        #endregion

    #region Materials
        /// <summary>
        /// For each anchor transform, its renderer's shared materials as they were before the first
        /// swap; an entry is removed when ReReplaceMaterial restores it, and all entries are
        /// cleared on despawn.
        /// </summary>
        private Dictionary<Transform, List<Material>> m_originalMaterials = new Dictionary<Transform, List<Material>>();
    #endregion

    }
}
