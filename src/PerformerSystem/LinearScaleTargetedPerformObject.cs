/*
 * Stretches the object toward the target instead of moving it. In each phase the local scale is
 * set from a per-axis factor times the distance to the target (or AbsoluteDistance), and the
 * object is turned along that line. Showing grows it from zero by the show percent, and updating
 * uses UpdateScale and reports a hit every update. Hiding shrinks it as the percent rises, and the
 * end of showing applies the full ShowScale.
 */
using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
    public class LinearScaleTargetedPerformObject : TargetedPerformObject
    {
        [Header("各个方向上的缩放量")]
        [NewLabel("显示时的缩放量")]
        public Vector3 ShowScale = Vector3.one;
        [NewLabel("更新时的缩放量")]
        public Vector3 UpdateScale = Vector3.one;
        [NewLabel("隐藏时的缩放量")]
        public Vector3 HideScale = Vector3.one;

        private Vector3 m_startUp;

        protected override void OnStart()
        {
            base.OnStart();
            m_startUp = transform.up;
            // Starting at factor 0 collapses every axis with a nonzero ShowScale, so the object
            // grows in from nothing.
            ShowingScale(0);
        }

        protected override void OnShowing(float percent)
        {
            base.OnShowing(percent);
            ShowingScale(percent.Clamp(0, 1, ClampTypes.Clamped01));
        }

        protected override void OnUpdating(float time, float deltaTime)
        {
            base.OnUpdating(time, deltaTime);
            TargetingScale();
            // The hit is reported on every update, with no distance check.
            OnHitTarget();
        }

        protected override void OnHiding(float percent)
        {
            base.OnHiding(percent);
            // Hiding runs the factor backwards: percent 0.25 scales to 0.75 of HideScale times the
            // distance.
            HidingScale((1 - percent).Clamp(0, 1, ClampTypes.Clamped01));
        }

        protected override void OnEndShowing(float time)
        {
            base.OnEndShowing(time);
            ShowingScale();
        }

        private void TargetingScale(float overrideScale = 1)
        {
            Vector3 v = TargetPosition - CurrentPosition;
            float dis = UseAbsoluteDistance ? AbsoluteDistance : v.magnitude;
            // Axes whose factor is 0 keep their current scale: UpdateScale (0, 0, 1) at distance 8
            // sets z to 8 and leaves x and y alone.
            Vector3 targetScale = UpdateScale * dis * overrideScale;
            targetScale.x = UpdateScale.x == 0 ? transform.localScale.x : targetScale.x;
            targetScale.y = UpdateScale.y == 0 ? transform.localScale.y : targetScale.y;
            targetScale.z = UpdateScale.z == 0 ? transform.localScale.z : targetScale.z;
            transform.localScale = targetScale;
            Rotate(v);
        }

        private void ShowingScale(float overrideScale = 1)
        {
            Vector3 v = TargetPosition - CurrentPosition;
            float dis = UseAbsoluteDistance ? AbsoluteDistance : v.magnitude;
            Vector3 targetScale = ShowScale * dis * overrideScale;
            targetScale.x = ShowScale.x == 0 ? transform.localScale.x : targetScale.x;
            targetScale.y = ShowScale.y == 0 ? transform.localScale.y : targetScale.y;
            targetScale.z = ShowScale.z == 0 ? transform.localScale.z : targetScale.z;
            transform.localScale = targetScale;
            Rotate(v);
        }

        private void HidingScale(float overrideScale = 1)
        {
            Vector3 v = TargetPosition - CurrentPosition;
            float dis = UseAbsoluteDistance ? AbsoluteDistance : v.magnitude;
            Vector3 targetScale = HideScale * dis * overrideScale;
            targetScale.x = HideScale.x == 0 ? transform.localScale.x : targetScale.x;
            targetScale.y = HideScale.y == 0 ? transform.localScale.y : targetScale.y;
            targetScale.z = HideScale.z == 0 ? transform.localScale.z : targetScale.z;
            transform.localScale = targetScale;
            Rotate(v);
        }
    }
}
