using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 演绎者内部接口
    /// </summary>
    public interface IPerformerInternal
    {
        /// <summary>
        /// 设定演绎者设定对象
        /// </summary>
        PerformerSettingObject SettingObj { set; }
        /// <summary>
        /// 获取所有的动画控制器
        /// </summary>
        List<Animator> AnimatorList { get; }
        /// <summary>
        /// 进入动画演出
        /// </summary>
        void OnEnterAnimPerform(AnimPerform perform);
        /// <summary>
        /// 退出动画演出
        /// </summary>
        void OnExitAnimPerform(AnimPerform perform);
        /// <summary>
        /// 时间点通知
        /// </summary>
        void OnTimePoint(Perform perform, string timePoint);
        /// <summary>
        /// 生成视觉效果
        /// </summary>
        VFXPerformObject SpawnVFX(Perform perform, PerformVFXSetting vfx);
        /// <summary>
        /// 回收视觉效果
        /// </summary>
        void DespawnVFX(PerformVFXSetting vfx);
        /// <summary>
        /// 替换材质
        /// </summary>
        void ReplaceMaterial(Perform perform, PerformMaterialSetting material);
        /// <summary>
        /// 再替换材质（恢复为替换之前的材质）
        /// </summary>
        void ReReplaceMaterial(PerformMaterialSetting material);
        /// <summary>
        /// 播放音效
        /// </summary>
        void PlaySFX(PerformSFXSetting sfx);
    }
}
