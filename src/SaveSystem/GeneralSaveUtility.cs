/*
 * Keeps an in-memory store of objects for each save file name, each store a GeneralSaveLoadContext
 * that maps a type to pairs of key and object. InitContext must run first: it builds the save tree
 * through the manager and loads one context per listed file. Before that, every save and delete
 * call does nothing and every load returns false. Save and delete calls change only memory, while
 * SaveContext and SaveContexts write to disk through the manager and LoadContext and DeleteContext
 * re-read or erase the file. Values are grouped by the T used at the call, so an object saved as
 * one type is not found when it is loaded as another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utility.GameSystem.SaveSystem.Internal;

namespace Utility.GameSystem.SaveSystem
{
    /// <summary>
    /// 常规存档系统的快捷访问类
    /// </summary>
    /// <example>
    /// 比如可以方便的保存与读取玩家的偏好设置
    /// </example>
    public static class GeneralSaveUtility
    {
        /// <summary>
        /// Set only by InitContext and never cleared here, so a second InitContext call is ignored.
        /// </summary>
        private static bool initialized = false;

        /// <summary>
        /// The keys are the file names from the saveFileInfos given to InitContext. Any file name
        /// not in this dictionary makes the save, load and delete calls do nothing.
        /// </summary>
        private static readonly Dictionary<string, GeneralSaveLoadContext> saveLoadContextDict =
            new Dictionary<string, GeneralSaveLoadContext>();

        private static MultipleFilesSaveManager<GeneralSaveLoadContext> manager;

        /// <summary>
        /// The manager is created on first access, so reaching Manager before InitContext also
        /// creates it.
        /// </summary>
        public static MultipleFilesSaveManager<GeneralSaveLoadContext> Manager => manager ??
            (manager = new MultipleFilesSaveManager<GeneralSaveLoadContext>());

        /// <summary>
        /// 保存一个对象
        /// 注意：务必保证fileName在fileInfos里有包括
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="data">数据</param>
        /// <param name="key">键值</param>
        /// <typeparam name="T">类型</typeparam>
        public static void SaveObject<T>(string fileName, T data, string key)
        {
            // A save before init or for an unregistered file is dropped without any error.
            if (!initialized)
                return;

            if (!saveLoadContextDict.ContainsKey(fileName))
                return;

            // Stored under typeof(T) and the key, and an existing entry under the same type and
            // key is overwritten.
            saveLoadContextDict[fileName].Save(data, key);
        }

        public static void SaveObject<T>(string fileName, T data, Func<T, string> getKey)
        {
            // The key comes from the object itself, and getKey is called once per object.
            var keyStr = getKey(data);
            SaveObject(fileName, data, keyStr);
        }

        /// <summary>
        /// An argument that is an ICollection binds to this overload, while other sequences bind to
        /// the IEnumerable one. Both save each element under its own key.
        /// </summary>
        public static void SaveObject<T>(string fileName, ICollection<T> dataCollection, Func<T, string> getKey)
        {
            foreach (var data in dataCollection)
            {
                SaveObject(fileName, data, getKey);
            }
        }

        public static void SaveObject<T>(string fileName, IEnumerable<T> dataCollection, Func<T, string> getKey)
        {
            foreach (var data in dataCollection)
            {
                SaveObject(fileName, data, getKey);
            }
        }

        /// <summary>
        /// 读取一个对象
        /// 注意：务必保证fileName在fileInfos里有包括
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="key">键值</param>
        /// <param name="data">读取结果</param>
        /// <typeparam name="T">类型</typeparam>
        public static bool LoadObject<T>(string fileName, string key, out T data)
        {
            // Before init, or for a file name not listed at init, the load reports false.
            if (!initialized
                || !saveLoadContextDict.ContainsKey(fileName))
            {
                data = default;
                return false;
            }

            // A context whose dictionary is null is reloaded from file once. If it still has none,
            // the load fails.
            if (saveLoadContextDict[fileName].dataDict == null)
                LoadContext(fileName);

            if (saveLoadContextDict[fileName].dataDict == null)
            {
                data = default;
                return false;
            }

            // Load converts the stored value to T through As, which also handles numbers read back
            // from JSON.
            return saveLoadContextDict[fileName].Load(key, out data);
        }

        /// <summary>
        /// Returns the first object of type T, in the dictionary's enumeration order, for which
        /// march is true. If none matches, the result is false and default.
        /// </summary>
        public static bool LoadObject<T>(string fileName, out T data, Func<T, bool> march)
        {
            if (!initialized
                || !saveLoadContextDict.ContainsKey(fileName))
            {
                data = default;
                return false;
            }

            if (saveLoadContextDict[fileName].dataDict == null)
                LoadContext(fileName);

            if (saveLoadContextDict[fileName].dataDict == null)
            {
                data = default;
                return false;
            }

            // LoadAll reports false when no entry of type T exists, so then march is never called.
            if (saveLoadContextDict[fileName].LoadAll(out T[] dataArray))
            {
                foreach (var obj in dataArray)
                {
                    if (march(obj))
                    {
                        data = obj;
                        return true;
                    }
                }
            }

            data = default;
            return false;
        }

        /// <summary>
        /// Returns every stored object of type T. The result is false with a null array when the
        /// type has no entries.
        /// </summary>
        public static bool LoadObjects<T>(string fileName, out T[] dataArray)
        {
            if (!initialized
                || !saveLoadContextDict.ContainsKey(fileName))
            {
                dataArray = null;
                return false;
            }

            if (saveLoadContextDict[fileName].dataDict == null)
                LoadContext(fileName);

            if (saveLoadContextDict[fileName].dataDict == null)
            {
                dataArray = null;
                return false;
            }

            return saveLoadContextDict[fileName].LoadAll(out dataArray);
        }

        public static bool LoadObjects<T>(string fileName, out T[] dataArray, Func<T, bool> march)
        {
            if (!initialized
                || !saveLoadContextDict.ContainsKey(fileName))
            {
                dataArray = null;
                return false;
            }

            if (saveLoadContextDict[fileName].dataDict == null)
                LoadContext(fileName);

            if (saveLoadContextDict[fileName].dataDict == null)
            {
                dataArray = null;
                return false;
            }

            if (!saveLoadContextDict[fileName].LoadAll(out T[] tmpArray))
            {
                dataArray = null;
                return false;
            }

            // The list comes from Buffers and is disposed at the end of this block, so the matches
            // are copied out with ToArray first.
            using (var list = Buffers.SpawnList<T>())
            {
                foreach (var obj in tmpArray)
                {
                    if (march(obj))
                        list.Add(obj);
                }

                dataArray = list.ToArray();
                // True only if at least one object matched. When none match, the result is an
                // empty array rather than null.
                return dataArray.Length != 0;
            }
        }

        /// <summary>
        /// Removes the entry of type T under key. A missing type or key is ignored.
        /// </summary>
        public static void DeleteObject<T>(string fileName, string key)
        {
            if (!initialized
                || !saveLoadContextDict.ContainsKey(fileName))
                return;

            saveLoadContextDict[fileName].Delete<T>(key);
        }

        /// <summary>
        /// Unlike the load methods, this does not reload a context whose dictionary is null, so
        /// nothing is deleted then.
        /// </summary>
        public static void DeleteObject<T>(string fileName, Func<T, bool> march, Func<T, string> getKey)
        {
            if (!initialized
                || !saveLoadContextDict.ContainsKey(fileName))
                return;

            if (saveLoadContextDict[fileName].LoadAll(out T[] dataArray))
            {
                foreach (var obj in dataArray)
                {
                    if (march(obj))
                    {
                        // getKey must give the same key the object was saved under, or Delete
                        // finds nothing. Only the first match is removed.
                        DeleteObject<T>(fileName, getKey(obj));
                        break;
                    }
                }
            }
        }

        public static void DeleteObjects<T>(string fileName)
        {
            if (!initialized
                || !saveLoadContextDict.ContainsKey(fileName))
                return;

            saveLoadContextDict[fileName].DeleteAll<T>();
        }

        /// <summary>
        /// The loop runs over the array from LoadAll rather than the dictionary, so entries can be
        /// removed inside the loop. Every match is deleted.
        /// </summary>
        public static void DeleteObjects<T>(string fileName, Func<T, bool> march, Func<T, string> getKey)
        {
            if (!initialized
                || !saveLoadContextDict.ContainsKey(fileName))
                return;

            if (saveLoadContextDict[fileName].LoadAll(out T[] dataArray))
            {
                foreach (var obj in dataArray)
                {
                    if (march(obj))
                    {
                        DeleteObject<T>(fileName, getKey(obj));
                    }
                }
            }
        }


        /// <summary>
        /// 初始化上下文
        /// </summary>
        public static void InitContext(MultipleSaveFilesInfo multipleSaveFilesInfo)
        {
            // Repeat calls are ignored even when they pass different file info.
            if (initialized)
                return;

            Manager.InitSaveTree(multipleSaveFilesInfo);
            saveLoadContextDict.Clear();
            foreach (var fileInfo in multipleSaveFilesInfo.saveFileInfos)
            {
                // Dictionary.Add throws ArgumentException if saveFileInfos lists the same file
                // name twice.
                saveLoadContextDict.Add(fileInfo.fileName, Manager.LoadData(fileInfo.fileName));
                // When LoadData gives null, an empty context is stored, so every registered file
                // has a non-null context after init.
                if (saveLoadContextDict[fileInfo.fileName] == null)
                {
                    saveLoadContextDict[fileInfo.fileName] = new GeneralSaveLoadContext();
                }
            }

            initialized = true;
        }

        /// <summary>
        /// 从文件加载上下文
        /// </summary>
        public static void LoadContext(string fileName)
        {
            // Wraps the loaded context in a copy; a file not on disk yet gives an empty context.
            saveLoadContextDict[fileName] = new GeneralSaveLoadContext(Manager.LoadData(fileName) ?? new GeneralSaveLoadContext());
        }

        /// <summary>
        /// 保存上下文至文件
        /// </summary>
        public static void SaveContext(string fileName)
        {
            // There is no check for initialized or a registered name here, so an unknown file name
            // throws KeyNotFoundException.
            Manager.SaveData(fileName, saveLoadContextDict[fileName]);
        }

        /// <summary>
        /// 保存全部上下文至文件
        /// </summary>
        public static void SaveContexts()
        {
            // Every registered context is written, including unchanged ones.
            foreach (var kv in saveLoadContextDict)
            {
                Manager.SaveData(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// 重置上下文
        /// </summary>
        public static void DeleteContext(string fileName)
        {
            // The file on disk is removed and the in-memory entries are cleared. The context
            // itself stays, so the file name remains registered.
            Manager.DeleteData(fileName);
            saveLoadContextDict[fileName].dataDict.Clear();
        }

        /// <summary>
        /// 重置全部上下文
        /// </summary>
        public static void DeleteContexts()
        {
            // Each registered file is erased on disk and emptied in memory, working from a copy of
            // the file names.
            using (var tmpKeys = Buffers.SpawnList(saveLoadContextDict.Keys))
            {
                foreach (string fileName in tmpKeys)
                {
                    DeleteContext(fileName);
                }
            }
        }
    }
}


namespace Utility.GameSystem.SaveSystem
{
    /// <summary>
    /// 通用存档上下文
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    public class GeneralSaveLoadContext
    {
        /// <summary>
        /// 类型-键值对字典
        /// </summary>
        public Dictionary<Type, Dictionary<string, object>> dataDict;

        /// <summary>
        /// A context made this way never starts with a null dictionary.
        /// </summary>
        public GeneralSaveLoadContext()
        {
            dataDict = new Dictionary<Type, Dictionary<string, object>>();
        }

        /// <summary>
        /// A new outer dictionary is built and filled from the given context through ClearAndAdd.
        /// Adding or removing whole types here therefore leaves the source's outer dictionary as it
        /// was.
        /// </summary>
        public GeneralSaveLoadContext(GeneralSaveLoadContext copy)
        {
            dataDict = new Dictionary<Type, Dictionary<string, object>>();
            dataDict.ClearAndAdd(copy.dataDict);
        }

        /// <summary>
        /// Fails with default when the dictionary is null, when no entry of type T exists, or when
        /// the key is missing.
        /// </summary>
        public bool Load<T>(string key, out T data)
        {
            Type t = typeof(T);
            if (dataDict == null)
            {
                data = default;
                return false;
            }

            if (!dataDict.ContainsKey(t))
            {
                data = default;
                return false;
            }

            if (!dataDict[t].ContainsKey(key))
            {
                data = default;
                return false;
            }

            data = As<T>(dataDict[t][key]);
            return true;
        }

        /// <summary>
        /// JSON keeps no type for a bare number, so a reloaded int or float reads back as Int64 or
        /// Double; a value that is not a T yet is converted to T.
        /// </summary>
        private static T As<T>(object value)
        {
            // For example, an int 5 reloaded from JSON is held as a long 5. value is int is then
            // false, so JToken converts the long back to the int 5.
            return value is T || value == null ? (T)value : JToken.FromObject(value).ToObject<T>();
        }

        /// <summary>
        /// The array holds the values of type T in the inner dictionary's enumeration order, each
        /// converted through As.
        /// </summary>
        public bool LoadAll<T>(out T[] dataArray)
        {
            Type t = typeof(T);
            if (dataDict == null)
            {
                dataArray = null;
                return false;
            }

            if (!dataDict.ContainsKey(t))
            {
                dataArray = null;
                return false;
            }

            // The result is true only for a non-empty array. Empty entries for a type rarely
            // occur, because Delete removes them.
            dataArray = dataDict[t].Values.Select(v => As<T>(v)).ToArray();
            return dataArray.Length != 0;
        }

        /// <summary>
        /// Creates the dictionary and the entry for the type when they are missing. Reference-type
        /// data is stored by reference, so later changes to that object show up in the next write
        /// to file.
        /// </summary>
        public void Save<T>(T data, string key)
        {
            if (dataDict == null)
            {
                dataDict = new Dictionary<Type, Dictionary<string, object>>();
            }

            Type t = typeof(T);
            if (!dataDict.ContainsKey(t))
            {
                dataDict.Add(t, new Dictionary<string, object>());
            }

            if (dataDict[t].ContainsKey(key))
            {
                dataDict[t][key] = data;
            }
            else
            {
                dataDict[t].Add(key, data);
            }
        }

        /// <summary>
        /// Removes one key. When the last key of a type is removed, the whole entry for the type
        /// goes, so later LoadAll calls for that type report false.
        /// </summary>
        public void Delete<T>(string key)
        {
            Type t = typeof(T);
            if (dataDict == null)
            {
                return;
            }

            if (!dataDict.ContainsKey(t))
            {
                return;
            }

            if (!dataDict[t].ContainsKey(key))
            {
                return;
            }

            dataDict[t][key] = null;
            dataDict[t].Remove(key);
            if (dataDict[t].Count < 1)
            {
                dataDict.Remove(t);
            }
        }

        /// <summary>
        /// Removes every stored object of type T at once. A missing type is ignored.
        /// </summary>
        public void DeleteAll<T>()
        {
            Type t = typeof(T);
            if (dataDict == null)
            {
                return;
            }

            if (!dataDict.ContainsKey(t))
            {
                return;
            }

            dataDict.Remove(t);
        }
    }
}
