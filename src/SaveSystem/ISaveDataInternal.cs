namespace Utility.GameSystem.SaveSystem
{
    /// <summary>
    /// 存档数据内部接口
    /// </summary>
    public interface ISaveDataInternal
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="context">存档上下文</param>
        /// <param name="obj">可存档对象</param>
        void SaveData(SaveContext context, ISavable obj);
        /// <summary>
        /// 最后保存数据
        /// </summary>
        /// <param name="context">存档上下文</param>
        void LateSaveData(SaveContext context);
        /// <summary>
        /// 加载对象
        /// </summary>
        /// <param name="context">加载上下文</param>
        /// <param name="obj">可存档对象</param>
        void LoadObj(LoadContext context, ISavable obj);
        /// <summary>
        /// 最后加载对象
        /// </summary>
        /// <param name="context">加载上下文</param>
        void LateLoadObj(LoadContext context);
    }
}
