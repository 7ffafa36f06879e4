/*
 * Holds the Animator parameter names and time-point keys used by the performer system. Unity looks
 * up Animator parameters by name, so these strings must match the parameters defined in the
 * controller.
 */
using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 演绎辅助方法类
    /// </summary>
    public static class PerformerUtility
    {
        // 动画控制器参数
        public const string Param_PoseIndex = "PoseIndex";
        public const string Param_NextActionIndex = "NextActionIndex";
        public const string Param_NextActionTrigger = "NextActionTrigger";
        public const string Param_ExitActionTrigger = "ExitActionTrigger";
        public const string Param_AnimSpeed = "AnimSpeed";

        /// <summary>
        /// 支持的时间点键名
        /// </summary>
        public static class TimePoints
        {
            /// <summary>
            /// Time-point keys are plain literals rather than nameof, although each value equals
            /// its constant's name.
            /// </summary>
            public const string OnEnter = "OnEnter";
            public const string OnExit = "OnExit";
        }
    }
}
