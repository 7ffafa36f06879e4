/*
 * Moves the object in a straight line at StartSpeed toward an end point set by two switches.
 * FollowTarget re-aims at the current TargetPosition each update, and UseAbsoluteDistance places
 * the end AbsoluteDistance from the start. Each update steps at most StartSpeed × deltaTime. It
 * reports a hit when the step reaches the end point, when the remaining gap drops below
 * MinDistance, or when the absolute-distance time runs out. The object is turned through its own
 * Rotate overload.
 */
using System;
using UnityEngine;
using Utility.PoolSystem;

namespace Utility.GameSystem.PerformerSystem
{
    public class LinearTargetedPerformObject : TargetedPerformObject
    {
        

        protected override void OnUpdating(float time, float deltaTime)
        {
            base.OnUpdating(time, deltaTime);

            // Updates stop once a hit is recorded or PreferTarget is not below PosRefs.Count.
            if (HitTarget || PreferTarget >= PosRefs.Count) return;

            // 判断下一位置
            bool hitThisTime = false;
            Vector3 targetPosition;
            if (FollowTarget && !UseAbsoluteDistance)
            {
                targetPosition = TargetPosition;
            }
            else if (FollowTarget && UseAbsoluteDistance)
            {
                // The end point slides as the target moves, but each update it lies
                // AbsoluteDistance from the start on the start-to-target line.
                Vector3 direction = (TargetPosition - StartPosition).normalized;
                targetPosition = StartPosition + direction * AbsoluteDistance;
            }
            else if (!FollowTarget && !UseAbsoluteDistance)
            {
                // With no target to follow, the object keeps moving along the line from its start
                // to its current position, aiming one step ahead; its first step heads for the
                // target.
                Vector3 direction = (CurrentPosition - StartPosition).normalized;
                // While the object sits at its start, the normalized vector is zero, so the
                // direction to the target is used instead.
                if (direction.magnitude == 0)
                {
                    direction = (TargetPosition - StartPosition).normalized;
                }
                targetPosition = CurrentPosition + direction * StartSpeed * deltaTime;
            }
            else if (!FollowTarget && UseAbsoluteDistance)
            {
                Vector3 direction = (CurrentPosition - StartPosition).normalized;
                if (direction.magnitude == 0)
                {
                    direction = (TargetPosition - StartPosition).normalized;
                }
                // In absolute-distance mode the end point lies AbsoluteDistance from the start
                // along the chosen direction, at first the one to the target.
                targetPosition = StartPosition + direction * AbsoluteDistance;
            }
            else
                return;

            // 计算这一步移动量
            Vector3 v = targetPosition - CurrentPosition;
            float dis = StartSpeed * deltaTime;
            float mag = v.magnitude;
            // Example: StartSpeed 10 and deltaTime 0.1 allow 1 unit; with 0.4 left, the step
            // shrinks to 0.4 and counts as reaching the end.
            if (dis > mag)
            {
                dis = mag;
                hitThisTime = true;
            }

            // In absolute mode, time alone can end the flight once it passes AbsoluteHitTime.
            if (mag < MinDistance || (UseAbsoluteDistance && time > AbsoluteHitTime))
            {
                hitThisTime = true;
            }

            // 更新位置（直线运动）
            transform.position += v.normalized * dis;
            Rotate(v, targetPosition);

            if (hitThisTime)
            {
                OnHitTarget();
            }
        }

        /// <summary>
        /// Orients the object by RotateType. Each case skips zero vectors, since LookRotation then
        /// has no direction to face, and an unlisted RotateType throws.
        /// </summary>
        protected void Rotate(Vector3 direction, Vector3 targetPosition)
        {
            if (!IsRotate) return;
            switch (RotateType)
            {
                case RotateTypes.ConstantDirection:
                    if (ConstantDirection.magnitude > 0)
                    {
                        transform.rotation = Quaternion.LookRotation(ConstantDirection);
                    }
                    break;
                case RotateTypes.AlignWithStartDirection:
                    if (StartDirection.magnitude > 0)
                    {
                        transform.rotation = Quaternion.LookRotation(StartDirection);
                    }
                    break;
                case RotateTypes.AlignWithMoveDirection:
                    if (direction.magnitude > 0)
                    {
                        transform.rotation = Quaternion.LookRotation(direction);
                    }
                    break;
                // Faces the end point chosen this update as seen from CurrentPosition; the next
                // case measures it from the start instead.
                case RotateTypes.AlignWithThisTargetDirection:
                    {
                        Vector3 dir = targetPosition - CurrentPosition;
                        if (dir.magnitude > 0)
                        {
                            transform.rotation = Quaternion.LookRotation(dir);
                        }
                    }
                    break;
                case RotateTypes.AlignWithStartTargetDirection:
                    {
                        Vector3 dir = targetPosition - StartPosition;
                        if (dir.magnitude > 0)
                        {
                            transform.rotation = Quaternion.LookRotation(dir);
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
