/*
 * A save node backed by one file on disk and its ".backup" sibling, leaving serialization to
 * SaveUtility. Init must run before the other members because it builds both FileInfo objects from
 * the path, and the typed subclass then sets DataType from its type argument. LoadData fills
 * DataObj and Save writes it. Both file infos are rebuilt after writes and deletes because
 * FileInfo caches whether the file exists.
 */
using System;
using System.IO;

namespace Utility.GameSystem.SaveSystem
{
    using Internal;

    /// <summary>
    /// 文件类型SaveNode，其IOStreamType恒为File
    /// </summary>
    public class SaveNode_File : SaveNode
    {
        /// <summary>
        /// 文件信息
        /// </summary>
        protected FileInfo fileInfo;

        /// <summary>
        /// 备份文件信息
        /// </summary>
        protected FileInfo backupFileInfo;

        /// <summary>
        /// 序列化数据类
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// 数据对象
        /// </summary>
        public object DataObj { get; set; }

        /// <summary>
        /// 启用备份系统？
        /// </summary>
        public bool EnableBackUp { get; set; } = true;

        /// <summary>
        /// 启用文件加密？
        /// </summary>
        public bool EnableEncrypt { get; set; } = true;

        /// <summary>
        /// 密码
        /// </summary>
        public string PassPhrase { get; set; } = "";

        public override void Init(BaseSaveManager manager, string path)
        {
            base.Init(manager, path);

            fileInfo = new FileInfo(path);
            backupFileInfo = SaveUtility.GetBackUp(fileInfo);
        }

        public override bool Exist()
        {
            return fileInfo.Exists;
        }

        /// <summary>
        /// Returns true whenever the file exists, whether or not the load succeeds. Data is loaded
        /// only for the file named "Info", and the result of that load is not returned.
        /// </summary>
        public override bool LoadInfo()
        {
            if (!Exist())
                return false;

            if (SaveUtility.IsInfo(fileInfo.Name))
            {
                LoadData();
            }

            return true;
        }

        public override bool LoadData()
        {
            // Fallback is always on, so a file that fails to decrypt is retried as plain JSON. The
            // backup file is tried only when EnableBackUp is set.
            if (SaveUtility.LoadObjFromFile(
                fileInfo,
                DataType,
                out var obj,
                EnableEncrypt,
                PassPhrase,
                true,
                EnableBackUp))
            {
                DataObj = obj;
                return true;
            }
            else
            {
                // On failure DataObj keeps its previous value.
                UnityEngine.Debug.LogWarning("Loading failed: " + fileInfo.FullName);
                return false;
            }
        }

        public override void Save()
        {
            // EnableBackUp is not consulted here: SaveObjToFile keeps a backup whenever the file
            // already existed.
            SaveUtility.SaveObjToFile(fileInfo, DataObj, DataType, EnableEncrypt, PassPhrase);

            UpdateFileInfos();
        }

        public override void Delete()
        {
            // The infos are refreshed first so that Exist and the backup check see the current
            // disk state rather than a cached one.
            UpdateFileInfos();

            if (Exist())
                fileInfo.Delete();

            if (backupFileInfo.Exists)
                backupFileInfo.Delete();

            UpdateFileInfos();
        }

        /// <summary>
        /// FileInfo caches Exists, so new instances are created to read the state from disk again.
        /// </summary>
        protected virtual void UpdateFileInfos()
        {
            //更新文件系统的结果
            fileInfo = new FileInfo(fileInfo.FullName);
            backupFileInfo = SaveUtility.GetBackUp(fileInfo);
        }
    }

    /// <summary>
    /// 文件类型SaveNode<Data>，其IOStreamType为File
    /// </summary>
    public class SaveNode_File<TData> : SaveNode_File
    {
        /// <summary>
        /// 数据对象
        /// </summary>
        public new TData DataObj
        {
            get
            {
                // An object of another type in base.DataObj makes this cast throw
                // InvalidCastException.
                return (TData)base.DataObj;
            }
            set
            {
                base.DataObj = value;
            }
        }

        public override void Init(BaseSaveManager manager, string path)
        {
            base.Init(manager, path);

            // Set after base.Init, so the loads and saves of this node use TData.
            DataType = typeof(TData);
        }
    }
}
