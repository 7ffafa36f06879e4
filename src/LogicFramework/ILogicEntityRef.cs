using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework
{
    /// <summary>
    /// 逻辑实体属性引用接口
    /// </summary>
    public interface ILogicEntityRef : IReset
    {
        /// <summary>
        /// 获取拥有者
        /// </summary>
        ILogicEntity Owner { get; }
        /// <summary>
        /// 获取对应的关联设定
        /// </summary>
        LogicRelationSetting Relation { get; }
        /// <summary>
        /// 初始化
        /// </summary>
        void Init(ILogicEntity owner, LogicRelationSetting relation);
    }
}
