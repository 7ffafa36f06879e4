/*
 * Moves the object along a cubic Bézier curve from StartPosition to TargetPosition, rebuilt each
 * update from two control points: one lifted off the start by the exit angle and height, and one
 * lifted off the target by the entry angle and height. OnUpdating turns elapsed time into a curve
 * parameter and places the object. It reports a hit within MinDistance of the target and turns the
 * object along the curve's tangent through Rotate.
 */
using System;
using UnityEngine;
using Utility.PoolSystem;
using Utility.Mathematics;
using Utility.UpdaterSystem;

namespace Utility.GameSystem.PerformerSystem
{
    public class Bezier3TargetedPerformObject : TargetedPerformObject
    {
        [Header("三次贝塞尔曲线")]
        [NewLabel("出射角度"), Range(-179, 179), MinMaxSlider(-179, 179)]
        public float startAngle = 45f;

        [NewLabel("入射角度"), Range(-179, 179), MinMaxSlider(-179, 179)]
        public float endAngle = 45f;

        [NewLabel("出射高度")]
        public float startHeight = 2f;

        [NewLabel("入射高度")]
        public float endHeight = 2f;

        protected virtual Vector3 GetBezierP1()
        {
            // tan α = height / horizontal length
            float height = startAngle >= 0 ? startHeight : -startHeight;
            // Horizontal reach follows from tan(angle) = height / reach, so 45° with height 2
            // gives a reach of 2. A negative angle flips the height, which keeps the reach
            // positive; at 0° the reach is endless, and the cap below makes it the full distance.
            float horizontalDis = height / Mathf.Tan(Mathf.Deg2Rad * startAngle);
            Vector3 v = TargetPosition - StartPosition;
            // Crossing twice yields the direction perpendicular to v within the vertical plane
            // through v; if v points straight up or down, both products are zero and no lift is
            // added.
            Vector3 up = Vector3.Cross(Vector3.Cross(v, Vector3.up), v).normalized;
            if (horizontalDis > v.magnitude)
            {
                horizontalDis = v.magnitude;
                // Example: distance 1 at 45° with height 2 gives a reach of 2, which is cut to 1,
                // so the height becomes 1 × tan 45° = 1.
                height = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * startAngle);
            }
            return StartPosition + v.normalized * horizontalDis + up * height;
        }

        /// <summary>
        /// Mirrors GetBezierP1 from the target end, measuring reach back along the target-to-start
        /// line so the entry angle shapes the arrival.
        /// </summary>
        protected virtual Vector3 GetBezierP2()
        {
            // tan α = height / horizontal length
            float height = endAngle >= 0 ? endHeight : -endHeight;
            float horizontalDis = height / Mathf.Tan(Mathf.Deg2Rad * endAngle);
            Vector3 v = StartPosition - TargetPosition;
            Vector3 up = Vector3.Cross(Vector3.Cross(v, Vector3.up), v).normalized;
            if (horizontalDis > v.magnitude)
            {
                horizontalDis = v.magnitude;
                height = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * endAngle);
            }
            return TargetPosition + v.normalized * horizontalDis + up * height;
        }

        protected override void OnUpdating(float time, float deltaTime)
        {
            base.OnUpdating(time, deltaTime);

            Vector3 v = TargetPosition - StartPosition;
            // Distance 10 at StartSpeed 5 gives a 2 s flight, so at time 1 the parameter wt is
            // 0.5.
            float t = v.magnitude / StartSpeed;
            float wt = (time / t).Clamp(0, 1, ClampTypes.Clamped01);
            Vector3 p1 = GetBezierP1();
            Vector3 p2 = GetBezierP2();

            Vector3 curPos = Bezier.Bezier3(StartPosition, p1, p2, TargetPosition, wt);
            Vector3 curDir = Bezier.Bezier3Tangent(StartPosition, p1, p2, TargetPosition, wt);

            transform.position = curPos;
            if ((TargetPosition - curPos).magnitude <= MinDistance)
            {
                OnHitTarget();
            }

            Rotate(curDir);
        }


    }
}
