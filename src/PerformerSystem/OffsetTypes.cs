using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 偏移类型定义
    /// </summary>
    public enum OffsetTypes
    {
        /// <summary>
        /// 固定偏移
        /// </summary>
        [InspectorName("固定偏移")]
        Constant,
        /// <summary>
        /// 相对偏移
        /// </summary>
        [InspectorName("相对偏移")]
        Relative,
        /// <summary>
        /// 球形范围
        /// </summary>
        [InspectorName("球形范围")]
        Spherical,
        /// <summary>
        /// 圆形范围
        /// </summary>
        [InspectorName("圆形范围")]
        Circular,
    }
}
