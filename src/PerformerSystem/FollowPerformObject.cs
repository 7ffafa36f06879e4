/*
 * Keeps a pooled effect on a target transform. SetTarget picks the target, or a transform under it
 * found by name. Each update can then turn the object and move it onto the target, either
 * instantly or by easing. Despawning clears Targeted, so a reused instance stays put until
 * SetTarget runs again.
 */
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.GameSystem.PerformerSystem
{
    public class FollowPerformObject : VFXPerformObject
    {
        [Header("跟随")]
        [NewLabel("是否跟随")]
        public bool IsFollow;

        [NewLabel("是否即时跟随"), HideIf(nameof(IsFollow), false)]
        public bool IsHardFollow;

        [NewLabel("跟随速度"), HideIf(nameof(IsFollow), false)]
        public float FollowSpeed = 1;

        [NewLabel("跟随的子物体"), HideIf(nameof(IsFollow), false)]
        public string FollowChild;

        [Header("跟随角度")]
        [NewLabel("跟随时是否旋转")]
        public bool IsRotate;

        [NewLabel("与目标方向对齐"), ShowIf(nameof(IsRotate), true)]
        public bool AlignWithTarget;

        [NewLabel("与投掷物运动方向对齐"), ShowIf(nameof(IsRotate), true)]
        public bool AlignWithDirection;

        public bool Targeted { get; set; }

        public Transform Target { get; set; }

        public override bool EnableVFX => true;

        protected override void OnUpdating(float time, float deltaTime)
        {
            base.OnUpdating(time, deltaTime);
            if(!IsRotate)
            {
                // Without rotation, the object is reset to the world-forward orientation every
                // frame, even while no target is set.
                transform.rotation = Quaternion.LookRotation(Vector3.forward,Vector3.up);
            }
            if (!Targeted) return;

            if (IsRotate)
            {
                if (AlignWithTarget && Target)
                {
                    transform.rotation = Target.rotation;
                }
                else if (AlignWithDirection && Target)
                {
                    Vector3 dir = Target.position - transform.position;
                    // Skipping a zero vector avoids calling LookRotation with no direction when
                    // the object already sits on the target.
                    if (dir.magnitude > 0)
                    {
                        transform.rotation = Quaternion.LookRotation(dir.normalized);
                    }
                }
            }
            if (IsFollow && Targeted && Target)
            {
                // Soft follow closes a share of the gap each frame: FollowSpeed 1, ActualAnimSpeed
                // 1 and deltaTime 0.02 move it 2% of the way, and Vector3.Lerp clamps the factor
                // at 1.
                if (IsHardFollow) transform.position = Target.position;
                else transform.position = Vector3.Lerp(transform.position, Target.position, FollowSpeed * ActualAnimSpeed * deltaTime);
            }
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            Targeted = false;
        }

        public void SetTarget(Transform target)
        {
            if (!target)
            {
                // A missing target makes the object follow itself, so it stays where it is.
                Target = transform;
                Targeted = true;
                return;
            }
            if (FollowChild.IsNullOrWhiteSpace())
            {
                Target = target;
                Targeted = true;
            }
            else
            {
                // Searches the target's hierarchy breadth-first for a transform named FollowChild
                // and falls back to the target itself.
                Target = target.FindChild_BFS(t => t.name == FollowChild) ?? target;
                Targeted = true;
            }
        }
    }
}
