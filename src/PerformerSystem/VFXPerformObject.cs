/*
 * Drives a pooled visual effect through a timed lifecycle. A show phase lasts ShowTime. An update
 * phase lasts until m_hide is set. A hide phase lasts HideTime, and then the effect despawns.
 * Elapsed time is scaled by the performer's AnimSpeed, and child particle systems and manually
 * updated playable directors are kept at the same speed. MaxLifetime or the despawn setting can
 * end the effect in any phase, and spawn and despawn reset every counter and flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using Utility.PoolSystem;
using Utility.UpdaterSystem;

namespace Utility.GameSystem.PerformerSystem
{
  public abstract class VFXPerformObject : PerformObject
  {
    [Header("生命周期")]
    [NewLabel("启用最大生命周期")]
    public bool UseMaxLifeTime = true;
    [NewLabel("最大生命周期"), HideIf("UseMaxLifeTime", false)]
    public float MaxLifetime = 5;

    [Header("显示与隐藏")]
    [NewLabel("显示所需时间")]
    public float ShowTime = 0;
    [NewLabel("隐藏所需时间")]
    public float HideTime = 0;
    [NewLabel("隐藏时是否继续运动")]
    public bool Delay;
    [NewLabel("继续运动时间"), HideIf("Delay", false)]
    public float DelayTime;
    protected float m_lifeTime;
    protected float m_showTime;
    protected float m_updateTime;
    protected float m_hideTime;
    protected bool m_show;
    protected bool m_update;
    protected bool m_hide;
    protected float m_cachedTimeScale;

    protected List<ParticleSystem> m_particleSystems = new List<ParticleSystem>();
    protected List<PlayableDirector> m_playableDirectors = new List<PlayableDirector>();

    /// <summary>
    /// These turn true only once the counter passes the duration, not when it reaches it.
    /// </summary>
    public bool Showed => m_showTime > ShowTime;
    public bool Hided => m_hideTime > HideTime;
    public Perform Perform => PerformRef.Obj;
    public Performer Performer => PerformerRef.Obj;
    /// <summary>
    /// With no performer, the speed falls back to 1.
    /// </summary>
    public float AnimSpeed => Performer?.AnimSpeed ?? 1;
    public float ActualAnimSpeed => Performer?.ActualAnimSpeed ?? 1;
    public Vector3 StartPosition { get; protected set; }
    public Vector3 StartDirection { get; protected set; }
    public Vector3 CurrentPosition => transform.position;
    public Vector3 CurrentDirection => transform.forward;

    public Action onDespawn;

    protected override void OnSpawn(PoolEventContext context)
    {
      base.OnSpawn(context);
      m_lifeTime = 0;
      m_showTime = 0;
      m_updateTime = 0;
      m_hideTime = 0;
      m_show = false;
      m_update = false;
      m_hide = false;
    }

    protected override void OnUpdate(UpdateContext context)
    {
      base.OnUpdate(context);
      // When EnableVFX is false, the effect despawns at once and skips all lifecycle callbacks.
      if (!EnableVFX)
      {
        Despawn();
        return;
      }

      var dt = context.dt * AnimSpeed;

      // Particle speeds are rewritten only when the actual speed moves more than 0.01 from the
      // cached value.
      if (Math.Abs(m_cachedTimeScale - ActualAnimSpeed) > 0.01f)
      {
        m_cachedTimeScale = ActualAnimSpeed;
        foreach (var ps in m_particleSystems)
        {
          if (ps)
          {
            var psMainModule = ps.main;
            psMainModule.simulationSpeed = ActualAnimSpeed;
          }
        }
      }

      foreach (var pd in m_playableDirectors)
      {
        if (pd)
        {
          if (pd.playableGraph.IsValid())
          {
            // OnStartShowing switched these directors to Manual, so they advance only through this
            // scaled Evaluate.
            pd.playableGraph.Evaluate(context.dt * AnimSpeed);
          }
        }
      }

      m_lifeTime += dt;

      // With ShowTime 0, the first tick starts showing, calls OnShowing, ends showing and runs the
      // first OnUpdating, all in one pass.
      if (!m_show && m_showTime <= ShowTime)
      {
        m_show = true;
        OnStartShowing(m_lifeTime);
      }

      if (m_show && m_showTime <= ShowTime)
      {
        m_showTime += dt;
        OnShowing(m_showTime / ShowTime);
      }

      // The update phase runs every tick until m_hide is set, usually by a subclass.
      if (!m_hide && m_showTime >= ShowTime)
      {
        if (m_show)
        {
          m_show = false;
          OnEndShowing(m_lifeTime);
          m_update = true;
        }

        m_updateTime += dt;
        if (m_update)
          OnUpdating(m_updateTime, dt);
      }

      if (m_hide)
      {
        if (m_update)
        {
          m_update = false;
          OnEndUpdating(m_lifeTime);
        }

        if (m_hideTime <= HideTime)
        {
          // The delay movement runs only during the first DelayTime of hiding.
          if (Delay && m_hideTime < DelayTime)
            OnDelay(dt);
          OnHiding(m_hideTime / HideTime);
        }

        m_hideTime += dt;
        // With HideTime 0, the first hide tick calls OnHiding and then despawns in the same pass.
        if (m_hideTime >= HideTime)
        {
          OnEndHiding(m_lifeTime);
          Despawn();
          return;
        }
      }

      // A MaxLifetime of 0 or less disables this limit.
      if (UseMaxLifeTime && MaxLifetime > 0 && m_lifeTime >= MaxLifetime)
      {
        Despawn();
        return;
      }

      if (Setting is PerformVFXSetting pvs &&
          pvs.DespawnType == PerformVFXSetting.DespawnTypes.ByTime &&
          pvs.DespawnTime > 0 && m_lifeTime >= Setting.DespawnCountDown)
      {
        Despawn();
        return;
      }
    }

    protected override void OnDespawn(PoolEventContext context)
    {
      onDespawn?.Invoke();
      // Clearing the listeners keeps them from firing again on a later pooled use.
      onDespawn = null;
      m_lifeTime = 0;
      m_showTime = 0;
      m_updateTime = 0;
      m_hideTime = 0;
      m_show = false;
      m_update = false;
      m_hide = false;

      base.OnDespawn(context);
    }

    protected virtual void OnShowing(float percent)
    {
    }

    protected virtual void OnHiding(float percent)
    {
    }

    protected virtual void OnUpdating(float time, float deltaTime)
    {
    }

    protected virtual void OnStartShowing(float time)
    {
      // Records the start pose at the moment showing begins. Subclasses measure flight from here.
      StartPosition = CurrentPosition;
      StartDirection = transform.forward;

      m_cachedTimeScale = ActualAnimSpeed;
      // The true argument also collects particle systems on inactive children.
      m_particleSystems.ClearAndAdd(GetComponentsInChildren<ParticleSystem>(true));
      foreach (var ps in m_particleSystems)
      {
        var psMainModule = ps.main;
        psMainModule.simulationSpeed = ActualAnimSpeed;
      }

      m_playableDirectors.ClearAndAdd(GetComponentsInChildren<PlayableDirector>(true));
      foreach (var pd in m_playableDirectors)
      {
        if (pd)
        {
          pd.timeUpdateMode = DirectorUpdateMode.Manual;
        }
      }
    }

    protected virtual void OnEndShowing(float time)
    {
    }

    protected virtual void OnEndUpdating(float time)
    {
    }

    protected virtual void OnEndHiding(float time)
    {
    }

    protected virtual void OnDelay(float deltaTime)
    {
    }
  }
}
