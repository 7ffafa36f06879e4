using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 旋转方式定义
    /// </summary>
    public enum RotateTypes
    {
        /// <summary>
        /// 固定绝对方向
        /// </summary>
        [InspectorName("固定绝对方向")]
        ConstantDirection,
        /// <summary>
        /// 与一开始的方向对齐
        /// </summary>
        [InspectorName("与一开始的方向对齐")]
        AlignWithStartDirection,
        /// <summary>
        /// 与运动方向对齐
        /// </summary>
        [InspectorName("与运动方向对齐")]
        AlignWithMoveDirection,
        /// <summary>
        /// 与当前物体同目标物体的连线方向对齐
        /// </summary>
        [InspectorName("与当前物体同目标物体的连线方向对齐")]
        AlignWithThisTargetDirection,
        /// <summary>
        /// 与初始位置同目标物体的连线方向对齐
        /// </summary>
        [InspectorName("与初始位置同目标物体的连线方向对齐")]
        AlignWithStartTargetDirection,
    }
}
