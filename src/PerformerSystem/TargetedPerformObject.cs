/*
 * Adds target tracking to the timed VFX lifecycle. Every lifecycle callback refreshes a list of
 * PosRef targets. One target, picked by PreferType and shifted by an offset fixed at show start,
 * becomes TargetPosition. Companion effects are spawned when showing starts and kept on this
 * object while updating. OnHitTarget ends the flight: it sets the hide flag, invokes the hit
 * callback, fires partners that share the target, and spawns hit effects at each target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
  public abstract class TargetedPerformObject : VFXPerformObject
  {
    [Header("追踪"), NewLabel("是否追踪目标")]
    public bool FollowTarget = true;

    [NewLabel("追踪初始速度"), HideIf("FollowTarget", false)]
    public float StartSpeed = 20;

    [NewLabel("命中判定所需距离"), HideIf("FollowTarget", false)]
    public float MinDistance = 0.1f;

    [NewLabel("执行命中动作"), HideIf("FollowTarget", false)]
    public bool InvokeHitAction = true;

    [Header("目标偏移")]
    [NewLabel("启用目标偏移")]
    public bool enableOffset;
    [NewLabel("目标偏移类型"), HideIf("enableOffset", false)]
    public OffsetTypes offsetType;
    [NewLabel("目标偏移方向"), HideIf("enableOffset", false)]
    public Vector3 offset = Vector3.zero;
    [NewLabel("目标偏移范围"), HideIf("enableOffset", false)]
    public float range;

    [Header("旋转")]
    [NewLabel("是否进行旋转")]
    public bool IsRotate;
    [NewLabel("旋转的类型"), HideIf("IsRotate", false)]
    public RotateTypes RotateType = RotateTypes.AlignWithMoveDirection;
    [NewLabel("固定绝对方向"), ShowIf("RotateType", RotateTypes.ConstantDirection)]
    public Vector3 ConstantDirection = Vector3.forward;

    [Space]
    [NewLabel("伴随特效物体"), ReorderableList(ListStyle.Lined)]
    public List<GameObject> CompanyPerformObjects;
    // 特效命中物体
    [NewLabel("命中特效物体"), ReorderableList(ListStyle.Lined)]
    public List<GameObject> HitPerformGameObjects;

    /// <summary>
    /// Entries are refreshed in place by UpdateTargetPosition and replaced wholesale by SetTargets.
    /// During the delay phase, OnDelay overwrites entry 0 with the drift point.
    /// </summary>
    public List<PosRef> PosRefs { get; protected set; } = new List<PosRef>();
    /// <summary>
    /// Receives the target transforms that are still alive. Partners in a shared group have it
    /// cleared before their own OnHitTarget runs, so they do not invoke it.
    /// </summary>
    public Action<List<Transform>> ActionOnHitTarget;

    // 当前命中目标编号
    public int PreferTarget { get; protected set; }
    /// <summary>
    /// Holds the chosen target point plus TargetOffSet. It falls back to the current position when
    /// PreferTarget is outside PosRefs.
    /// </summary>
    public Vector3 TargetPosition { get; protected set; }
    /// <summary>
    /// Set only in OnStartShowing, so it stays fixed for a whole showing. It is also added to the
    /// position of each hit effect.
    /// </summary>
    public Vector3 TargetOffSet { get; protected set; }
    // 是否命中目标
    public bool HitTarget => m_hide;
    /// <summary>
    /// True only when the last SetSameTargetedPerformObjects call found an object other than this
    /// one.
    /// </summary>
    public bool UseSameTarget { get; protected set; }
    public bool UseAbsoluteDistance { get; protected set; }
    public float AbsoluteDistance { get; protected set; }
    public PerformVFXSetting.TargetPreferTypes PreferType { get; protected set; }
    public List<TargetedPerformObject> SameTargetedPerformObjects { get; protected set; } = new List<TargetedPerformObject>();

    public float AbsoluteHitTime { get; protected set; } = 0.15f;

    /// <summary>
    /// Holds the spawned companion instances of the current showing, not the prefabs in
    /// CompanyPerformObjects.
    /// </summary>
    protected readonly List<GameObject> m_companyPerformObjects = new List<GameObject>();

    protected override void OnStartShowing(float time)
    {
      base.OnStartShowing(time);
      // Clearing first keeps a pooled instance from carrying companions over from an earlier use.
      m_companyPerformObjects.Clear();
      foreach (var e in CompanyPerformObjects)
      {
        var perform = PerformObject.Spawn(this, e.GetComponent<VFXPerformObject>(), false);
        m_companyPerformObjects.Add(perform.gameObject);
      }

      // Constant and Relative both take offset as it is. Spherical and Circular derive it from
      // range, and Circular also uses offset.
      if (enableOffset)
      {
        switch (offsetType)
        {
          case OffsetTypes.Constant:
          case OffsetTypes.Relative:
            TargetOffSet = offset;
            break;
          case OffsetTypes.Spherical:
            TargetOffSet = SphericalOffset(range);
            break;
          case OffsetTypes.Circular:
            TargetOffSet = CircularOffset(range, offset);
            break;
          default:
            break;
        }
      }
      else
        TargetOffSet = Vector3.zero;

      // Resolves the target at once, so TargetPosition is valid before the first showing tick.
      UpdateTargetPosition();
    }

    protected override void OnShowing(float percent)
    {
      base.OnShowing(percent);

      UpdateTargetPosition();
    }

    protected override void OnEndShowing(float time)
    {
      base.OnEndShowing(time);

      UpdateTargetPosition();
    }

    protected override void OnUpdating(float time, float deltaTime)
    {
      base.OnUpdating(time, deltaTime);

      UpdateTargetPosition();

      foreach (var e in m_companyPerformObjects)
      {
        // Each update tick puts the companion objects back onto this transform through
        // ResetToParent.
        e.transform.ResetToParent(transform, false);
      }
    }

    protected override void OnEndUpdating(float time)
    {
      base.OnEndUpdating(time);

      UpdateTargetPosition();
    }

    protected override void OnHiding(float percent)
    {
      base.OnHiding(percent);

      UpdateTargetPosition();
    }

    protected override void OnEndHiding(float time)
    {
      base.OnEndHiding(time);

      UpdateTargetPosition();
      // The list is emptied here, so the next showing starts with no companions.
      m_companyPerformObjects.Clear();
    }

    protected override void OnDelay(float deltaTime)
    {
      base.OnDelay(deltaTime);

      UpdateTargetPosition();

      // Drifts on, away from the start point, at StartSpeed. For example, start (0,0,0), current
      // (0,0,2), StartSpeed 20 and deltaTime 0.05 give (0,0,3). If the current position equals the
      // start, the direction is zero and the object does not move.
      if (PosRefs.Count < 1)
        PosRefs.Add(new PosRef((transform.position - StartPosition).normalized * StartSpeed * deltaTime +
                               transform.position));
      else
        PosRefs[0] = new PosRef((transform.position - StartPosition).normalized * StartSpeed * deltaTime +
                                transform.position);
      
      transform.position = PosRefs[0].Pos;
    }

    public virtual void OnHitTarget()
    {
      // Setting m_hide makes HitTarget true and stops the update phase. When this is called from
      // OnUpdating, the hide phase begins in the same base update.
      m_hide = true;

      // hit action
      var targets = Targets?.Where(t => t.Transform).Select(t => t.Transform).ToList();
      // The callback fires only when at least one target transform is still alive.
      if (targets?.Count > 0 && InvokeHitAction)
      {
        ActionOnHitTarget?.Invoke(targets);
      }

      // hit same others
      if (UseSameTarget)
      {
        // This object is cleared too, so a partner's call back to it is skipped.
        ActionOnHitTarget = null;
        // Each partner's callback is cleared before its OnHitTarget runs. This keeps the partner
        // from firing the callback and stops it from calling back into objects already handled.
        foreach (var obj in SameTargetedPerformObjects)
        {
          if (!ReferenceEquals(obj, this) && obj.ActionOnHitTarget != null)
          {
            obj.ActionOnHitTarget = null;
            obj.OnHitTarget();
          }
        }
      }

      // Spawns one effect for each hit prefab at each target. Two prefabs and three targets give
      // six effects.
      foreach (var obj in HitPerformGameObjects)
      {
        foreach (var pos in PosRefs)
        {
          var hitObject = PerformObject.Spawn(this, obj.GetComponent<VFXPerformObject>(), false);
          var tf = hitObject.transform;
          tf.localScale = Vector3.one;
          tf.rotation = transform.rotation;
          // Effects get this object's rotation and unit scale. Those with a FollowPerformObject
          // follow the target's transform if it has one.
          tf.position = pos.Pos + TargetOffSet;
          var followObj = tf.GetComponent<FollowPerformObject>();
          if (followObj && pos.Transform)
          {
            followObj.SetTarget(pos.Transform);
          }
        }
      }
    }

    /// <summary>
    /// Does nothing unless IsRotate is set. In each mode a zero-length direction is skipped, so the
    /// previous rotation is kept.
    /// </summary>
    protected virtual void Rotate(Vector3 direction)
    {
      if (!IsRotate)
        return;

      switch (RotateType)
      {
        case RotateTypes.ConstantDirection:
          if (ConstantDirection.magnitude > 0)
            transform.rotation = Quaternion.LookRotation(ConstantDirection);
          break;
        case RotateTypes.AlignWithStartDirection:
          if (StartDirection.magnitude > 0)
            transform.rotation = Quaternion.LookRotation(StartDirection);
          break;
        case RotateTypes.AlignWithMoveDirection:
          if (direction.magnitude > 0)
            transform.rotation = Quaternion.LookRotation(direction);
          break;
        case RotateTypes.AlignWithThisTargetDirection:
          var currentDir = TargetPosition - CurrentPosition;
          if (currentDir.magnitude > 0)
            transform.rotation = Quaternion.LookRotation(currentDir);
          break;
        case RotateTypes.AlignWithStartTargetDirection:
          var direction1 = TargetPosition - StartPosition;
          if (direction1.magnitude > 0)
            transform.rotation = Quaternion.LookRotation(direction1);
          break;
        default:
          // A RotateType value outside the listed cases throws.
          throw new ArgumentOutOfRangeException();
      }
    }

    protected virtual void UpdateTargetPosition()
    {
      // Each PosRef's Update result is written back into the list.
      for (var i = 0; i < PosRefs.Count; i++)
      {
        PosRefs[i] = PosRefs[i].Update();
      }

      switch (PreferType)
      {
        case PerformVFXSetting.TargetPreferTypes.First:
          PreferTarget = 0;
          break;
        case PerformVFXSetting.TargetPreferTypes.Last:
          PreferTarget = PosRefs.Count - 1;
          break;
        // Strict < keeps the earlier index when two distances tie. Farthest does the same with
        // strict >.
        case PerformVFXSetting.TargetPreferTypes.Closest:
          var pIndex = 0;
          float pMin = float.MaxValue;
          for (var i = 0; i < PosRefs.Count; i++)
          {
            var distance = Vector3.Distance(CurrentPosition, PosRefs[i].Pos);
            if (distance < pMin)
            {
              pMin = distance;
              pIndex = i;
            }
          }

          PreferTarget = pIndex;
          break;
        case PerformVFXSetting.TargetPreferTypes.Farthest:
          var fIndex = 0;
          float fMax = float.MinValue;
          for (var i = 0; i < PosRefs.Count; i++)
          {
            var distance = Vector3.Distance(CurrentPosition, PosRefs[i].Pos);
            if (distance > fMax)
            {
              fMax = distance;
              fIndex = i;
            }
          }

          PreferTarget = fIndex;
          break;
        case PerformVFXSetting.TargetPreferTypes.Random:
          PreferTarget = Utility.Random.SystemRandom.Inst.GetInt(0, PosRefs.Count - 1);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      // With an empty PosRefs, First and Closest pick 0 and Last picks -1. All are out of range,
      // so TargetPosition becomes CurrentPosition.
      if (PreferTarget >= 0 && PreferTarget < PosRefs.Count)
        TargetPosition = PosRefs[PreferTarget].Pos + TargetOffSet;
      else
        TargetPosition = CurrentPosition;
    }

    public void SetAbsoluteDistance(float distance)
    {
      UseAbsoluteDistance = true;
      AbsoluteDistance = distance;
    }

    /// <summary>
    /// Compares by reference, so this object is never its own partner. An empty list, or one
    /// holding only this object, leaves UseSameTarget false.
    /// </summary>
    public void SetSameTargetedPerformObjects(IList<TargetedPerformObject> sameTargetedPerformObjects)
    {
      UseSameTarget = false;
      SameTargetedPerformObjects.Clear();
      foreach (var o in sameTargetedPerformObjects)
      {
        if (!ReferenceEquals(o, this))
        {
          SameTargetedPerformObjects.Add(o);
          UseSameTarget = true;
        }
      }
    }

    /// <summary>
    /// Both overloads replace the current targets rather than appending to them.
    /// </summary>
    public void SetTargets(params PosRef[] targets)
    {
      PosRefs.ClearAndAdd(targets);
    }

    public void SetTargets(ICollection<PosRef> targets)
    {
      PosRefs.ClearAndAdd(targets);
    }

    public void SetPreferTarget(PerformVFXSetting.TargetPreferTypes preferType)
    {
      PreferType = preferType;
    }
  }
}
