using System;

namespace Utility.GameSystem.SaveSystem
{
    /// <summary>
    /// 可被存档接口
    /// </summary>
    public interface ISavable
    {
        /// <summary>
        /// 获取保存数据的类型
        /// </summary>
        Type SaveDataType { get; }
    }
}
