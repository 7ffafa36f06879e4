/*
 * Flies a targeted effect along a quadratic Bezier curve. The curve runs from the start position,
 * through a control point raised by StartAngle, to TargetPosition. Each update measures horizontal
 * progress, maps it to a curve parameter through a piecewise-linear split set by TimeRatio and
 * DistanceRatio, and advances it by one StartSpeed step. It places and orients the object on the
 * curve, and calls OnHitTarget once within MinDistance of the target.
 */
using System;
using UnityEngine;
using Utility.Mathematics;

namespace Utility.GameSystem.PerformerSystem
{
  public class TestParabolicTargetedPerformObject : TargetedPerformObject
  {
    [Range(0, 90)]
    [Header("抛物线角度")]
    public float StartAngle = 45;
    [Header("抛物线高度")]
    public float ParabolicHeight = 5;
    [Header("抛物线比例"), Range(0, 1)]
    public float TimeRatio = 0.5f;
    [Range(0, 1)]
    public float DistanceRatio = 0.5f;

    public float CurrentTimeRatio { get; private set; }
    public float CurrentDistanceRatio { get; private set; }
    public float NormalizedTime { get; private set; }
    public float NormalizedDistance { get; private set; }

    protected void UpdateTimeRatio()
    {
      var startYPos = StartPosition.y;
      var endYPos = TargetPosition.y;
      var parabolicHeight = Mathf.Abs(ParabolicHeight);
      var parabolicDifference = Mathf.Abs(parabolicHeight - (endYPos - startYPos));
      // Square root of height over |height - rise|. Example: height 5 and rise 1 give sqrt(5/4) ≈
      // 1.118. Equal height and rise give a zero divisor, and then the ratio of a level target, 1.
      var parabolicRatio = parabolicDifference > 0 ? Mathf.Sqrt(parabolicHeight / parabolicDifference) : 1;

      // The formula is TimeRatio·p / ((1−TimeRatio)(1−p) + TimeRatio·p), where p is the square
      // root of height over |height − rise|. With TimeRatio 0.5 and p ≈ 1.118 the numerator is
      // 0.559 and the denominator 0.5, giving about 1.118. A level target gives p = 1 and a result
      // of 1.
      CurrentTimeRatio = TimeRatio * parabolicRatio / ((1 - TimeRatio) * (1 - parabolicRatio) + TimeRatio * parabolicRatio);
    }

    protected void UpdateDistanceRatio()
    {
      var startYPos = StartPosition.y;
      var endYPos = TargetPosition.y;
      var parabolicHeight = Mathf.Abs(ParabolicHeight);
      var parabolicDifference = Mathf.Abs(parabolicHeight - (endYPos - startYPos));
      var parabolicRatio = parabolicDifference > 0 ? Mathf.Sqrt(parabolicHeight / parabolicDifference) : 1;

      CurrentDistanceRatio = DistanceRatio * parabolicRatio / ((1 - DistanceRatio) * (1 - parabolicRatio) + DistanceRatio * parabolicRatio);
    }

    protected void UpdateNormalizedTime()
    {
      float d1 = Vector3.Distance(CurrentPosition.SetY(0), StartPosition.SetY(0));
      float d2 = Vector3.Distance(TargetPosition.SetY(0), CurrentPosition.SetY(0));

      // Horizontal progress only, measured as start distance over start plus remaining distance.
      // With the target straight above or below the start there is no span, so it counts as
      // covered.
      NormalizedTime = d1 + d2 > 0 ? Mathf.Clamp(Mathf.Abs(d1 / (d1 + d2)), 0, 1) : 1;
    }

    /// <summary>
    /// The control point sits CurrentDistanceRatio times the horizontal span from the start, toward
    /// the target. Its height is that distance times tan(StartAngle). Example: a level target 10
    /// units away with DistanceRatio 0.5 gives a ratio of 1, so at 45 degrees the point is 10 out
    /// and 10 up.
    /// </summary>
    protected Vector3 UpdateBezierP1()
    {
      var direction = (TargetPosition - StartPosition).SetY(0);
      var length = direction.magnitude;
      direction = direction.normalized;

      var offsetXZ = CurrentDistanceRatio * length;
      var offsetY = offsetXZ * Mathf.Tan(Mathf.Deg2Rad * NumberEX.Clamp(StartAngle, 0, 90, ClampTypes.Outer));

      return direction * offsetXZ + Vector3.up * offsetY + StartPosition;
    }

    /// <summary>
    /// Returns how much horizontal progress one forward step of StartSpeed·deltaTime would add.
    /// Example: target 10 ahead, current 4 along, StartSpeed 20, deltaTime 0.05. The step is 1, so
    /// progress goes from 0.4 to 0.5 and the result is 0.1. Abs keeps the result positive.
    /// </summary>
    protected float UpdateDeltaNormalizedTime(float deltaTime)
    {
      var sp = StartPosition.SetY(0);
      var tp = TargetPosition.SetY(0);
      var cp = CurrentPosition.SetY(0);
      var dp = transform.forward.SetY(0).normalized * StartSpeed * deltaTime + cp;

      var s = Vector3.Distance(cp, sp);
      var e = Vector3.Distance(tp, cp);
      var s1 = Vector3.Distance(dp, sp);
      var e1 = Vector3.Distance(tp, dp);

      var r = s + e > 0 ? Mathf.Clamp(Mathf.Abs(s / (s + e)), 0, 1) : 1;
      var r1 = s1 + e1 > 0 ? Mathf.Clamp(Mathf.Abs(s1 / (s1 + e1)), 0, 1) : 1;

      return Mathf.Abs(r1 - r);
    }

    /// <summary>
    /// Relies on UpdateNormalizedDistance having run this tick, since it returns the mapped new
    /// distance minus NormalizedDistance.
    /// </summary>
    protected virtual float UpdateDeltaNormalizedDistance(float deltaNormalizedTime)
    {
      var time = NumberEX.Clamp(NormalizedTime, 0, 1, ClampTypes.Outer) + deltaNormalizedTime;
      var scale = NumberEX.Clamp(TimeRatio, 0, 1, ClampTypes.Outer);
      var distRatio = NumberEX.Clamp(DistanceRatio, 0, 1, ClampTypes.Outer);
      var distance = NormalizedDistance;
      var newDistance = distance;

      // Piecewise-linear map: time 0..scale covers distance 0..distRatio, and scale..1 covers the
      // rest. Example: scale 0.5, distRatio 0.3, time 0.25 gives 0.15. With scale 0 the first part
      // is empty, and time maps onto the rest.
      if (scale > 0 && time <= scale)
      {
        newDistance = distRatio * (time / scale);
      }
      else
      {
        var r = 1 - distRatio;
        var t = time - scale;
        var scale1 = 1 - scale;
        newDistance = r * (t / scale1) + distRatio;
      }

      return newDistance - distance;
    }

    protected void UpdateNormalizedDistance()
    {
      var time = NumberEX.Clamp(NormalizedTime, 0, 1, ClampTypes.Outer);
      var scale = NumberEX.Clamp(TimeRatio, 0, 1, ClampTypes.Outer);
      var distRatio = NumberEX.Clamp(DistanceRatio, 0, 1, ClampTypes.Outer);

      if (scale > 0 && time <= scale)
      {
        NormalizedDistance = distRatio * (time / scale);
      }
      else
      {
        var r = 1 - distRatio;
        var t = time - scale;
        var scale1 = 1 - scale;
        NormalizedDistance = r * (t / scale1) + distRatio;
      }
    }

    /// <summary>
    /// Base OnUpdating is not called, so the parent's target refresh and companion repositioning do
    /// not run here. TargetPosition keeps its last refreshed value. The four updates must run in
    /// this order, because each one reads values set by the one before.
    /// </summary>
    protected override void OnUpdating(float time, float deltaTime)
    {
      UpdateTimeRatio();
      UpdateDistanceRatio();
      UpdateNormalizedTime();
      UpdateNormalizedDistance();

      var deltaNormalizedTime = UpdateDeltaNormalizedTime(deltaTime);
      var deltaNormalizedDistance = UpdateDeltaNormalizedDistance(deltaNormalizedTime);

      var p0 = StartPosition;
      var p1 = UpdateBezierP1();
      var p2 = TargetPosition;
      // The curve parameter is the current mapped progress plus this tick's step.
      var t = NormalizedDistance + deltaNormalizedDistance;

      var position = Bezier.Bezier2(p0, p1, p2, t);
      var direction = Bezier.Bezier2Tangent(p0, p1, p2, t);

      transform.position = position;

      if (direction.magnitude > 0)
        transform.rotation = Quaternion.LookRotation(direction);

      // OnHitTarget sets m_hide, and base OnUpdate checks it after this call, so hiding begins in
      // the same tick.
      if ((p2 - position).magnitude <= MinDistance)
        OnHitTarget();
    }
  }
}
