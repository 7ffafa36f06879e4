/*
 * Holds one BaseSaveData per save file name, loaded in InitContext through a
 * MultipleFilesSaveManager and written back by SaveContexts. SaveContext.SaveToData turns ISavable
 * objects into data, and LoadContext.LoadFromData restores them from it. A null entry marks a file
 * that has no data. Before InitContext, the calls that check the flag do nothing or return false.
 * ContainsObject, CheckObject, LoadContext and DeleteContext skip that check and need the
 * dictionary to exist.
 */
using System.Collections.Generic;

namespace Utility.GameSystem.SaveSystem
{
    /// <summary>
    /// 存读档管线系统的快捷访问类
    /// </summary>
    /// <example>
    /// 比如可以方便的读取与保存玩家的存档
    /// </example>
    public static class PipelineSaveUtility
    {
        /// <summary>
        /// 是否已初始化
        /// </summary>
        private static bool initialized = false;

        #region 上下文

        /// <summary>
        /// 全局数据默认上下文，相当于数据库，FileInfo.fileName-上下文对的字典
        /// </summary>
#pragma warning disable 0414
        private static Dictionary<string, BaseSaveData> saveDataDict;
#pragma warning restore 0414

        #endregion

        /// <summary>
        /// 快速访问接口
        /// </summary>
        private static MultipleFilesSaveManager<BaseSaveData> manager;

        /// <summary>
        /// The manager is created on first access.
        /// </summary>
        public static MultipleFilesSaveManager<BaseSaveData> Manager => manager ?? (manager =
            new MultipleFilesSaveManager<BaseSaveData>());

        #region 处理全局存档逻辑

        /// <summary>
        /// 保存一个对象，务必保证fileName在fileInfos里有包括，否则无法保存
        /// </summary>
        public static void SaveObject(ISavable savable, string fileName)
        {
            if (!initialized)
                return;

            if (!saveDataDict.ContainsKey(fileName))
                return;

            // The data from this savable replaces everything held for the file, so each file holds
            // the data of one savable.
            saveDataDict[fileName] = SaveContext.SaveToData(savable);
        }

        /// <summary>
        /// 读取一个对象
        /// </summary>
        /// <returns>如果成功读取返回true，否则返回false。失败不影响游戏运行</returns>
        public static bool LoadObject(ISavable savable, string fileName)
        {
            if (!initialized)
                return false;

            if (!saveDataDict.ContainsKey(fileName))
                return false;

            // The entry is null after DeleteObject or DeleteContext, or when loading the file gave
            // nothing.
            if (saveDataDict[fileName] == null)
                return false;

            // The type name is written out in full because inside this class LoadContext refers to
            // the static method of that name.
            Utility.GameSystem.SaveSystem.LoadContext.LoadFromData(savable, saveDataDict[fileName]);
            return true;
        }

        /// <summary>
        /// 删除一个指定句柄的数据
        /// </summary>
        public static void DeleteObject(ISavable savable, string fileName)
        {
            if (!initialized)
                return;

            if (!saveDataDict.ContainsKey(fileName))
                return;

            // This changes memory only. The file on disk keeps its content until the next
            // SaveContexts passes this null entry to Manager.SaveData.
            saveDataDict[fileName] = null;
        }

        public static bool ContainsObject(string fileName)
        {
            // True only for a registered file whose data is not null.
            return saveDataDict.ContainsKey(fileName) && saveDataDict[fileName] != null;
        }

        public static bool CheckObject(string fileName)
        {
            // Missing or empty entries count as valid, so IsValid is called only on data that
            // exists.
            return !ContainsObject(fileName) || saveDataDict[fileName].IsValid();
        }

        /// <summary>
        /// 初始化上下文
        /// </summary>
        public static void InitContext(MultipleSaveFilesInfo multipleSaveFilesInfo)
        {
            if (initialized)
                return;

            Manager.InitSaveTree(multipleSaveFilesInfo);
            saveDataDict = new Dictionary<string, BaseSaveData>();
            foreach (var fileInfo in multipleSaveFilesInfo.saveFileInfos)
            {
                // Dictionary.Add throws on duplicate file names. Unlike in GeneralSaveUtility, a
                // null load result is stored as null.
                saveDataDict.Add(fileInfo.fileName, Manager.LoadData(fileInfo.fileName));
            }

            initialized = true;
        }

        /// <summary>
        /// 从文件加载上下文
        /// </summary>
        public static void LoadContext(string fileName)
        {
            // This may store null when the file cannot be loaded, which makes LoadObject return
            // false for it.
            saveDataDict[fileName] = Manager.LoadData(fileName);
        }

        /// <summary>
        /// 保存上下文至文件
        /// </summary>
        public static void SaveContexts()
        {
            if (!initialized)
                return;

            Manager.SetSaveInfo();
            foreach (var kv in saveDataDict)
            {
                Manager.SaveData(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// 重置上下文
        /// </summary>
        public static void DeleteContext(string fileName)
        {
            Manager.DeleteData(fileName);
            saveDataDict[fileName] = null;
        }

        /// <summary>
        /// 重置全部上下文
        /// </summary>
        public static void DeleteContexts()
        {
            // The keys are copied first because DeleteContext writes to saveDataDict, and that can
            // invalidate an enumerator over the dictionary itself.
            using (var tmpKeys = Buffers.SpawnList(saveDataDict.Keys))
            {
                foreach (string fileName in tmpKeys)
                {
                    DeleteContext(fileName);
                }
            }
        }

        #endregion

        public static SaveInfoWithVersion GetSaveInfoWithVersion(MultipleSaveFilesInfo multipleSaveFilesInfo)
        {
            // This needs no InitContext and works straight from the given file info.
            return Manager.GetSaveInfo(multipleSaveFilesInfo);
        }

        public static void SetSaveInfoWithVersion(SaveInfoWithVersion info)
        {
            // Ignored before InitContext.
            if (!initialized)
                return;

            Manager.SetSaveInfo(info);
        }
    }
}
