using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 演出物生成参数
    /// </summary>
    public struct PerformObjectSpawnParam
    {
        /// <summary>
        /// 演绎者
        /// </summary>
        public Performer performer;
        /// <summary>
        /// 演绎行为
        /// </summary>
        public Perform perform;
        /// <summary>
        /// 演出物设定
        /// </summary>
        public IPerformObjectSetting setting;
        /// <summary>
        /// 预制体对象
        /// </summary>
        public PerformObject prefab;
        /// <summary>
        /// 锚点
        /// </summary>
        public Transform anchor;
        /// <summary>
        /// 销毁倒计时
        /// </summary>
        public float despawnCountDown;
    }
}
