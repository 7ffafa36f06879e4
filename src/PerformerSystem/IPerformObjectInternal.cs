using Utility.PoolSystem;

namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 演出物内部接口
    /// </summary>
    public interface IPerformObjectInternal : IPoolItem, IGuid
    {
        /// <summary>
        /// 演出时间点通知
        /// </summary>
        void OnPerformerTimePoint(Perform perform, string timePoint);
        /// <summary>
        /// 演出事件
        /// </summary>
        void OnPerformerEvent(string eventKey);
    }
}
