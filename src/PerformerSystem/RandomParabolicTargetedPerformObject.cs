/*
 * Randomizes the parabolic arc of its base. When showing starts, it draws a vertical angle of
 * startAngle plus up to ±startAngleRange and a sideways angle of up to ±startAngleRange. The
 * single control point then gains a sideways shift besides its lift.
 */
using UnityEngine;
using Utility.Random;

namespace Utility.GameSystem.PerformerSystem
{
    public class RandomParabolicTargetedPerformObject : ParabolicTargetedPerformObject
    {
        [Header("随机抛物线")]
        [NewLabel("抛物线出射圆锥半顶角"), Range(-179, 179), MinMaxSlider(-179, 179)]
        public float startAngleRange = 30;

        protected float startAngleV;
        protected float startAngleH;

        protected override void OnStartShowing(float time)
        {
            base.OnStartShowing(time);
            RandomStartDirection();
        }

        protected override Vector3 GetBezierP1()
        {
            float height = startAngleV >= 0 ? startHeight : -startHeight;                 // 竖直偏离y坐标
            float horizontalDis = height / Mathf.Tan(Mathf.Deg2Rad * startAngleV);     // 到达目标的距离
            // The sideways shift is the reach times tan of the sideways angle, recomputed with the
            // capped reach when the reach exceeds the target distance; height 5 at vertical 45°
            // reaches 5, and a sideways angle of 45° shifts the point 5 along h.
            float horizontalDis2 = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * startAngleH);  // 水平面侧偏离y坐标
            Vector3 v = TargetPosition - StartPosition;         // 起点到终点的v
            Vector3 h = Vector3.Cross(v, Vector3.up).normalized; // 垂直v的h
            Vector3 up = Vector3.Cross(h, v).normalized;        // 垂直v和h的y

            if (horizontalDis > v.magnitude)
            {
                horizontalDis = v.magnitude;
                height = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * startAngleV);
                horizontalDis2 = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * startAngleH);
            }
            return StartPosition + v.normalized * horizontalDis + up * height + h * horizontalDis2;
        }

        protected virtual void RandomStartDirection()
        {
            float rangeV = RandomExtension.GetFloat(SystemRandom.Inst, -startAngleRange, startAngleRange);
            float rangeH = RandomExtension.GetFloat(SystemRandom.Inst, -startAngleRange, startAngleRange);
            startAngleV = startAngle + rangeV;
            startAngleH = rangeH;
        }
    }
}
