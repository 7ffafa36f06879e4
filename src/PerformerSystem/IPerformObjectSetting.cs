using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 演出物设定接口
    /// </summary>
    public interface IPerformObjectSetting
    {
        /// <summary>
        /// 预制体对象
        /// </summary>
        PerformObject Prefab { get; }
        /// <summary>
        /// 销毁倒数时间
        /// </summary>
        float DespawnCountDown { get; }
    }
}
