/*
 * Plays music tracks with volume fades, keeping one pooled perform per MusicSetting in a
 * dictionary. Play, Continue, Pause and Stop look up or create a perform and hand it a tween; the
 * perform fades its local volume through a task and changes state when the fade succeeds. Each
 * frame Update advances the shared updater with unscaled time, ticks every perform, then despawns
 * those that reached Stopped, which returns their AudioSource to a per-player pool. CreatePlayer
 * sets the mixer group and reruns Awake so both the base source and the pool exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.TaskSystem.Internal;
using Utility.UpdaterSystem;

namespace Utility.GameSystem.AudioSystem
{
    public class MusicAudioPlayer : AudioPlayer
    {
        /// <summary>
        /// Supplies one AudioSource per perform, apart from the base source PlayOneShot uses, so
        /// tracks can fade and stop independently.
        /// </summary>
        AudioSourcePool m_audioSourcePool;

        protected Updater updater = new Updater();

        /// <summary>
        /// One perform per setting; playing the same setting again reuses its entry until it has
        /// stopped and been removed.
        /// </summary>
        protected Dictionary<MusicSetting, AudioPerform> performDict = new Dictionary<MusicSetting, AudioPerform>();

        public static MusicAudioPlayer CreatePlayer(string name, AudioMixerGroup mixerGroup)
        {
            MusicAudioPlayer player = new GameObject(name).AddComponent<MusicAudioPlayer>();
            player.audioMixerGroup = mixerGroup;
            player.Awake();
            return player;
        }

        protected override void Awake()
        {
            base.Awake();
            m_audioSourcePool = gameObject.GetOrAddComponent<AudioSourcePool>();
        }

        #region Performs Handler
        void Update()
        {
            // Unscaled time keeps music fades running when Time.timeScale is zero or slowed.
            updater.Update(Time.unscaledDeltaTime);
            int stopCount = 0;
            foreach (var item in performDict.Values)
            {
                // A perform's own OnUpdate may switch it to Stopped when its source stops playing,
                // so the stop check follows the update in the same frame.
                updater.UpdateTarget(item);
                if (item.IsStopped) { stopCount++; }
            }
            if (stopCount > 0)
            {
                RemoveStoppedPerform();
            }
        }

        AudioPerform GetPerform(MusicSetting setting, bool createNew)
        {
            if (setting == null)
            {
                return null;
            }
            // Returns null for a null setting, and for an unknown setting unless createNew is set;
            // a new perform starts Stopped with local volume 0.
            if (!performDict.TryGetValue(setting, out var perform) && createNew)
            {
                perform = AudioPerform.Spawn(this, setting);
                performDict.Add(setting, perform);
            }
            return perform;
        }

        void RemoveStoppedPerform()
        {
            // Keys are gathered first because a Dictionary cannot be changed while it is being
            // enumerated.
            using (var set = Buffers.SpawnSet<MusicSetting>())
            {
                foreach (KeyValuePair<MusicSetting, AudioPerform> kv in performDict)
                {
                    if (kv.Value.IsStopped)
                    {
                        set.Add(kv.Key);
                    }
                }
                foreach (var key in set)
                {
                    // Despawning returns the perform's AudioSource to the pool and clears its
                    // tasks before the entry is dropped.
                    SimplePools.Despawn(performDict[key]);
                    performDict.Remove(key);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the perform if needed; returns false when it is not Stopped or startTime lies
        /// outside the clip.
        /// </summary>
        public bool Play(MusicSetting setting, float startTime, TweenParam tween = default(TweenParam))
        {
            return GetPerform(setting, true).Start(startTime, tween);
        }

        /// <summary>
        /// Only resumes an existing perform that is exiting, pausing or paused; it never creates
        /// one.
        /// </summary>
        public bool Continue(MusicSetting setting, TweenParam tween = default(TweenParam))
        {
            var perform = GetPerform(setting, false);
            if (perform != null)
            {
                return perform.Continue(tween);
            }
            return false;
        }

        /// <summary>
        /// 如果对应实例存在，则继续播放；否则，开始播放。
        /// </summary>
        public bool ContinueOrPlay(MusicSetting setting, float startTime, TweenParam tween = default(TweenParam))
        {
            // A perform that is already Playing makes this return false, as does a Stopped one
            // whose start time is out of range.
            return GetPerform(setting, true).ContinueOrStart(startTime, tween);
        }

        public bool Pause(MusicSetting setting, TweenParam tween = default(TweenParam))
        {
            var perform = GetPerform(setting, false);
            if (perform != null)
            {
                return perform.Pause(tween);
            }
            return false;
        }

        public bool Stop(MusicSetting setting, TweenParam tween = default(TweenParam))
        {
            var perform = GetPerform(setting, false);
            if (perform != null)
            {
                return perform.Exit(tween);
            }
            return false;
        }

        /// <summary>
        /// The three queries fall back to 0 or Stopped when the setting has no perform.
        /// </summary>
        public float GetPerformTime(MusicSetting setting)
        {
            return GetPerform(setting, false)?.PerformTime ?? 0;
        }

        public float GetRemainingTime(MusicSetting setting)
        {
            return GetPerform(setting, false)?.PerformRemainTime ?? 0;
        }

        public MusicStates GetState(MusicSetting setting)
        {
            return GetPerform(setting, false)?.State ?? MusicStates.Stopped;
        }
        #endregion

        /// <summary>
        /// One playing track. State moves from Stopped to Playing, then Pausing/Paused or Exiting,
        /// and back to Stopped; a Stopped perform is returned to the pool on the next Update.
        /// </summary>
        public class AudioPerform : PoolItem, IUpdatable
        {
            /// <summary>
            /// Runs the volume fade task; cleared on despawn so a reused perform carries no
            /// leftover fade.
            /// </summary>
            readonly TaskUpdater m_taskUpdater = new TaskUpdater();
            float m_localVolume;

            MusicAudioPlayer m_manager;
            MusicSetting m_setting;
            AudioSource m_audioSource;

            /// <summary>
            /// The current fade, kept so a new volume change can abort it and Pause or Exit can
            /// attach their final step to its success.
            /// </summary>
            TweenVolumeTask m_tweenVolumeTask;

            public static AudioPerform Spawn(MusicAudioPlayer manager, MusicSetting setting)
            {
                var perform = SimplePools.Spawn<AudioPerform>();
                perform.Init(manager, setting);
                return perform;
            }

            public MusicStates State { get; private set; }
            public bool IsStopped { get { return State == MusicStates.Stopped; } }
            public float LocalVolume
            {
                get { return m_localVolume; }
                // Clamped to 0..1, so setting 1.3 stores 1 and -0.2 stores 0.
                private set { m_localVolume = value.Clamp(0f, 1f); }
            }
            public float PerformTime
            {
                get
                {
                    if (!m_audioSource) { return 0; }
                    return m_audioSource.time;
                }
            }
            public float PerformLength
            {
                get
                {
                    if (!m_audioSource || !m_audioSource.clip) { return 0; }
                    return m_audioSource.clip.length;
                }
            }
            public float PerformRemainTime
            {
                // For a 180-second clip played to 45 seconds this gives 135.
                get { return PerformLength - PerformTime; }
            }

            private void Init(MusicAudioPlayer manager, MusicSetting setting)
            {
                m_manager = manager;
                m_setting = setting;

                // Takes a pooled source and routes it to the manager's mixer group, so music and
                // one-shots share that group.
                m_audioSource = m_manager.m_audioSourcePool.Spawn();
                m_audioSource.clip = setting.Clip;
                m_audioSource.outputAudioMixerGroup = m_manager.audioMixerGroup;
                //默认音量为 0
                LocalVolume = 0;
            }

            protected override void OnDespawn(PoolEventContext context)
            {
                base.OnDespawn(context);
                State = MusicStates.Stopped;
                // The source goes back to the pool before the manager reference that owns that
                // pool is cleared.
                m_manager.m_audioSourcePool.Despawn(m_audioSource);
                m_manager = null;
                m_audioSource = null;
                m_setting = null;
                m_taskUpdater.Clear();
                m_tweenVolumeTask = null;
            }

            TimeData IUpdatable.TimeData { get { return null; } }
            /// <summary>
            /// Reports false once Stopped, the same condition the manager uses to despawn the
            /// perform.
            /// </summary>
            bool IUpdatable.KeepUpdate { get { return State != MusicStates.Stopped; } }
            float IUpdatable.TimeScale { get { return 1; } }

            void IUpdatable.OnStart(UpdateContext context)
            {
                //持续播放 直到停止播放后自动 Despawn
            }

            void IUpdatable.OnUpdate(UpdateContext context)
            {
                // The fade task advances first so the volume written below already includes this
                // frame's fade step.
                context.Update(m_taskUpdater);
                if (m_audioSource)
                {
                    // Volume is recomputed every frame from three factors: setting 0.8, manager
                    // 0.5 and local 1 give 0.4, so a change to the manager's volumeScale reaches
                    // playing music at once.
                    m_audioSource.volume = m_setting.VolumeScale * m_manager.volumeScale * LocalVolume;
                    // A Playing perform whose source has stopped, as at the end of the clip,
                    // switches to Stopped and is removed on the manager's next pass.
                    if (State == MusicStates.Playing && !m_audioSource.isPlaying)
                    {
                        State = MusicStates.Stopped;
                    }
                }
            }

            public void SetVolume(float targetVolume, TweenParam tween)
            {
                // Any running fade is aborted first, so a new volume change replaces the old one
                // instead of stacking with it.
                if (m_tweenVolumeTask != null)
                {
                    ((ITaskInternal)m_tweenVolumeTask).Abort();
                    m_tweenVolumeTask = null;
                }
                // A zero or negative duration sets the volume at once and leaves no fade task.
                if (tween.duration <= 0)
                {
                    LocalVolume = targetVolume;
                }
                else
                {
                    // No task is made when already at the target, which leaves m_tweenVolumeTask
                    // null; Pause and Exit check for that and finish at once.
                    if (LocalVolume != targetVolume)
                    {
                        m_tweenVolumeTask = TweenVolumeTask.Spawn(this, LocalVolume, targetVolume, tween);
                        m_taskUpdater.Add(m_tweenVolumeTask);
                    }
                }
            }

            public bool Start(float startTime, TweenParam tween)
            {
                // For a 120-second clip, start times from 0 up to but not including 120 are
                // accepted.
                if (startTime < 0 || m_audioSource.clip.length <= startTime)
                {
                    return false;
                }
                if (State == MusicStates.Stopped)
                {
                    // Volume is zeroed before Play so the clip starts silent; OnUpdate then
                    // follows the local volume as it fades up to 1.
                    m_audioSource.volume = 0;
                    m_audioSource.time = startTime;
                    m_audioSource.Play();
                    SetVolume(1, tween);
                    State = MusicStates.Playing;
                    return true;
                }
                return false;
            }

            public bool Continue(TweenParam tween)
            {
                switch (State)
                {
                    case MusicStates.Exiting:
                    case MusicStates.Pausing:
                    case MusicStates.Paused:
                        // Continuing from Exiting or Pausing replaces the running fade to silence
                        // with one back up to 1.
                        State = MusicStates.Playing;
                        SetVolume(1, tween);
                        m_audioSource.UnPause();
                        return true;
                }
                return false;
            }

            /// <summary>
            /// 如果对应实例存在，则继续播放；否则，开始播放。
            /// </summary>
            public bool ContinueOrStart(float startTime, TweenParam tween)
            {
                switch (State)
                {
                    case MusicStates.Stopped:
                        return Start(startTime, tween);
                    case MusicStates.Exiting:
                    case MusicStates.Pausing:
                    case MusicStates.Paused:
                        return Continue(tween);
                }
                return false;
            }

            public bool Pause(TweenParam tween)
            {
                // Only a Playing perform can pause; it is Pausing while the fade to 0 runs and
                // Paused once the source is paused.
                if (State == MusicStates.Playing)
                {
                    State = MusicStates.Pausing;
                    SetVolume(0, tween);
                    void DoPause()
                    {
                        State = MusicStates.Paused;
                        m_audioSource.Pause();
                    }
                    // With no duration, or no task because the volume was already 0, the source
                    // pauses at once.
                    if (tween.duration <= 0 || m_tweenVolumeTask == null)
                    {
                        DoPause();
                    }
                    else
                    {
                        m_tweenVolumeTask.E_OnSuccess.Add(DoPause);
                    }
                    return true;
                }
                return false;
            }

            public bool Exit(TweenParam tween)
            {
                // From Exiting or Stopped this returns false; a Paused perform is already silent,
                // so it stops without a fade.
                switch (State)
                {
                    case MusicStates.Playing:
                    // Stopping during a pause fade-out replaces that fade, as while playing.
                    case MusicStates.Pausing:
                        {
                            State = MusicStates.Exiting;
                            SetVolume(0, tween);
                            void DoStop()
                            {
                                State = MusicStates.Stopped;
                                m_audioSource.Stop();
                            }
                            // As in Pause, the source stops at once when there is no fade;
                            // otherwise DoStop runs when the fade succeeds, and the next manager
                            // Update despawns the perform.
                            if (tween.duration <= 0 || m_tweenVolumeTask == null)
                            {
                                DoStop();
                            }
                            else
                            {
                                m_tweenVolumeTask.E_OnSuccess.Add(DoStop);
                            }
                            return true;
                        }
                    case MusicStates.Paused:
                        {
                            State = MusicStates.Stopped;
                            m_audioSource.Stop();
                            return true;
                        }
                }
                return false;
            }

            public class TweenVolumeTask : TweenTask<float>
            {
                public AudioPerform audioPerform;

                public static TweenVolumeTask Spawn(AudioPerform perform, float from, float to, TweenParam tween)
                {
                    var task = SimplePools.Spawn<TweenVolumeTask>();
                    task.audioPerform = perform;
                    // The task is given the difference, not the endpoints: a fade from 0.2 to 1
                    // gets 0.8.
                    task.Init(to - from, tween);
                    return task;
                }

                protected override void ApplyDeltaValue(float dy)
                {
                    // Each step adds dy scaled by total to the current volume and clamps the sum
                    // to 0..1.
                    audioPerform.LocalVolume = (audioPerform.LocalVolume + dy * total).Clamp(0f, 1f);
                }

                protected override void OnDespawn(PoolEventContext context)
                {
                    base.OnDespawn(context);
                    // Clearing the back-reference keeps a pooled task from touching a perform that
                    // has since been reused.
                    audioPerform = null;
                }
            }
        }

        private class AudioSourcePool : UnityComponentPool<AudioSource>
        {
            protected override void OnDespawnComponent(AudioSource component)
            {
                base.OnDespawnComponent(component);
                // Resetting loop, clip and volume lets the next perform receive a silent source
                // with no leftover clip.
                component.loop = false;
                component.clip = null;
                component.volume = 0;
            }
        }

        /// <summary>
        /// Stopped is the zero value, so a freshly created perform starts Stopped; Exiting and
        /// Pausing are the fade-out phases that end in Stopped and Paused.
        /// </summary>
        public enum MusicStates
        {
            Stopped,
            Playing,
            Exiting,
            Pausing,
            Paused,
        }
    }
}
