/*
 * Randomizes the cubic Bézier path of its base. Each time showing starts, it draws offsets for the
 * exit and entry angles, and both control points gain a sideways shift besides their lift.
 * Vertical angles are the base angle plus a random amount within the cone half-angle; sideways
 * angles are the random amount alone.
 */
using UnityEngine;
using Utility.Random;

namespace Utility.GameSystem.PerformerSystem
{
    public class RandomBezier3TargetedPerformObject : Bezier3TargetedPerformObject
    {
        [Header("随机三次贝塞尔曲线")]
        [NewLabel("三次贝塞尔曲线 出射圆锥 半顶角"), Range(-179, 179), MinMaxSlider(-179, 179)]
        public float startAngleRange = 30;

        [NewLabel("三次贝塞尔曲线 入射圆锥 半顶角"), Range(-179, 179), MinMaxSlider(-179, 179)]
        public float endAngleRange = 30;

        /// <summary>
        /// These angles stay 0 until the first OnStartShowing. With positive heights, a vertical
        /// angle of 0 makes the reach infinite, so the cap puts the control point at the far end
        /// with no lift and no sideways shift.
        /// </summary>
        protected float startAngleV;
        protected float startAngleH;
        protected float endAngleV;
        protected float endAngleH;

        protected override void OnStartShowing(float time)
        {
            base.OnStartShowing(time);
            RandomStartDirection();
        }

        protected override Vector3 GetBezierP1()
        {
            // tan α = height / horizontal length
            float height = startAngleV >= 0 ? startHeight : -startHeight;             // 竖直偏离y坐标
            float horizontalDis = height / Mathf.Tan(Mathf.Deg2Rad * startAngleV);         // 到达目标的距离
            // The sideways shift is the reach times tan of the sideways angle: vertical 60° with
            // height 2 gives a reach of 2 / tan 60° ≈ 1.15, and a sideways angle of 30° adds about
            // 0.67.
            float horizontalDis2 = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * startAngleH);  // 水平面侧偏离y坐标
            Vector3 v = TargetPosition - StartPosition;           // 起点到终点的v
            Vector3 h = Vector3.Cross(v, Vector3.up).normalized;  // 垂直v的h
            Vector3 up = Vector3.Cross(h, v).normalized;          // 垂直v和h的y

            if (horizontalDis > v.magnitude)
            {
                horizontalDis = v.magnitude;
                height = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * startAngleV);
                horizontalDis2 = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * startAngleH);
            }
            return StartPosition + v.normalized * horizontalDis + up * height + h * horizontalDis2;
        }

        /// <summary>
        /// Reversing v flips h relative to GetBezierP1 while up comes out the same, so a positive
        /// entry sideways angle shifts to the opposite side from a positive exit one.
        /// </summary>
        protected override Vector3 GetBezierP2()
        {
            // tan α = height / horizontal length
            float height = endAngleV >= 0 ? endHeight : -endHeight;
            float horizontalDis = height / Mathf.Tan(Mathf.Deg2Rad * endAngleV);
            float horizontalDis2 = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * endAngleH);
            Vector3 v = StartPosition - TargetPosition;
            Vector3 h = Vector3.Cross(v, Vector3.up).normalized;
            Vector3 up = Vector3.Cross(h, v).normalized;

            if (horizontalDis > v.magnitude)
            {
                horizontalDis = v.magnitude;
                height = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * endAngleV);
                horizontalDis2 = horizontalDis * Mathf.Tan(Mathf.Deg2Rad * endAngleH);
            }
            return TargetPosition + v.normalized * horizontalDis + up * height + h * horizontalDis2;
        }

        protected virtual void RandomStartDirection()
        {
            float rangeV = RandomExtension.GetFloat(SystemRandom.Inst, -startAngleRange, startAngleRange);
            float rangeH = RandomExtension.GetFloat(SystemRandom.Inst, -startAngleRange, startAngleRange);
            float end_rangeV = RandomExtension.GetFloat(SystemRandom.Inst, -endAngleRange, endAngleRange);
            float end_rangeH = RandomExtension.GetFloat(SystemRandom.Inst, -endAngleRange, endAngleRange);
            startAngleV = startAngle + rangeV;
            startAngleH = rangeH;
            endAngleV = endAngle + end_rangeV;
            endAngleH = end_rangeH;
        }
    }
}
