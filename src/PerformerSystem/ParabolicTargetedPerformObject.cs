/*
 * Moves the object along a quadratic Bézier arc from StartPosition to TargetPosition, whose single
 * control point is lifted off the start by the launch angle and height. Each update maps elapsed
 * time to a curve parameter and places the object. It reports a hit within MinDistance of the
 * target and turns the object along the tangent through Rotate.
 */
using UnityEngine;
using Utility.PoolSystem;
using Utility.Mathematics;

namespace Utility.GameSystem.PerformerSystem
{
    public class ParabolicTargetedPerformObject : TargetedPerformObject
    {
        [Header("抛物线")]
        [NewLabel("抛物线角度"), Range(-179, 179), MinMaxSlider(-179, 179)]
        public float startAngle = 45;

        [NewLabel("抛物线高度")]
        public float startHeight = 5;

        protected virtual Vector3 GetBezierP1()
        {
            // tan α = height / horizontal length
            float height = startAngle >= 0 ? startHeight : -startHeight;
            // Reach is height over tan(angle), so 45° with height 5 reaches 5; a reach past the
            // target distance is cut to that distance and the height recomputed to keep the angle.
            float horizontalDis = height / Mathf.Tan(Mathf.Deg2Rad * startAngle);
            Vector3 v = TargetPosition - StartPosition;
            Vector3 up = Vector3.Cross(Vector3.Cross(v, Vector3.up), v).normalized;
            if (horizontalDis > v.magnitude)
            {
                horizontalDis = v.magnitude;
                height = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * startAngle);
            }

            return StartPosition + v.normalized * horizontalDis + up * height;
        }

        protected override void OnUpdating(float time, float deltaTime)
        {
            base.OnUpdating(time, deltaTime);

            Vector3 v = TargetPosition - StartPosition;
            float t = v.magnitude / StartSpeed;
            float wt = (time / t).Clamp(0, 1, ClampTypes.Clamped01);
            Vector3 p1 = GetBezierP1();

            Vector3 curPos = Bezier.Bezier2(StartPosition, p1, TargetPosition, wt); // curPos = (1 - wt) ^ 2 * StartPosition + 2 * wt * (1 - wt) * p1 + wt ^ 2 * TargetPosition;
            Vector3 curDir = Bezier.Bezier2Tangent(StartPosition, p1, TargetPosition, wt); // curDir = 2 * ((1 - wt) * (p1 - StartPosition) + wt * (TargetPosition - p1));

            transform.position = curPos;
            if ((TargetPosition - curPos).magnitude <= MinDistance)
            {
                OnHitTarget();
            }

            Rotate(curDir);
        }
    }
}
