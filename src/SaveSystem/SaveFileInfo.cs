namespace Utility.GameSystem.SaveSystem
{
    /// <summary>
    /// 存档文件信息
    /// </summary>
    public struct SaveFileInfo
    {
        /// <summary>
        /// 存档文件名
        /// </summary>
        public string fileName;
        /// <summary>
        /// 是否启用加密
        /// </summary>
        public bool enableEncrypt;
        /// <summary>
        /// 加密口令
        /// </summary>
        public string passPhrase;
    }
}
