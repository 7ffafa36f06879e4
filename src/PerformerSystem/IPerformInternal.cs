namespace Utility.GameSystem.PerformerSystem
{
    /// <summary>
    /// 演出内部接口
    /// </summary>
    public interface IPerformInternal : IGuid
    {
        /// <summary>
        /// 事件事件
        /// </summary>
        void OnEvent(string eventKey);
    }
}
