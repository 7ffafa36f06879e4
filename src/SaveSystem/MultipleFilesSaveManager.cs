/*
 * Keeps several named save files of one data type in one directory, alongside an Info file that
 * holds creation date, save date and version. InitSaveTree(info) must run first; until it does,
 * load, save, delete and SetSaveInfo return default or do nothing. The directory node is created
 * by whichever of InitSaveTree or GetSaveInfo runs first, and the other call reuses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utility.GameSystem.SaveSystem.Internal;

namespace Utility.GameSystem.SaveSystem
{
    public class SaveInfo
    {
        public DateTime creationDate;
        public DateTime saveDate;
    }

    public class SaveInfoWithVersion : SaveInfo
    {
        public string version;
    }
}

namespace Utility.GameSystem.SaveSystem
{
    public class MultipleFilesSaveManager<TData> : BaseSaveManager
    {
        /// <summary>
        /// Maps each file name to its node. InitSaveTree fills it, and Dictionary.Add throws on a
        /// repeated name, including a second InitSaveTree call with the same files.
        /// </summary>
        private Dictionary<string, SaveNode_File<TData>> DataDict { get; } = new();

        private bool m_initialized = false;
        /// <summary>
        /// Stays null until InitSaveTree or GetSaveInfo assigns it.
        /// </summary>
        private SaveNode_DirectoryWithInfo<SaveInfoWithVersion> m_directory;


        private SaveNode_DirectoryWithInfo<SaveInfoWithVersion> Directory
        {
            get
            {
                var root = Root; //触发内部init

                return m_directory;
            }

            set => m_directory = value;
        }
        
        
        
        #region Init
        

        protected sealed override void InitSaveTree(SaveNode_Directory root)
        {
            //Root被空引用检查访问时此方法为空。
            //一切SaveNode的创建都应该等到Root完成初始化之后再做。
        }

        /// <summary>
        /// 此方法应该在SaveNode体系准备完成时调用，因此无法发生在构造函数。
        /// </summary>
        public void InitSaveTree(MultipleSaveFilesInfo multipleSaveFilesInfo)
        {
            // If GetSaveInfo already created the directory, that node is reused and this call's
            // directoryName is ignored. A new node gets its Info file node during Init.
            if (Directory == null) Directory = Root.AddNewDirectoryWithInfo<SaveInfoWithVersion>(multipleSaveFilesInfo.directoryName);

            foreach (var saveFileInfo in multipleSaveFilesInfo.saveFileInfos)
            {
                var fileNode = Directory.AddFileNode<TData>(saveFileInfo.fileName);

                // Each file takes its encryption flag and pass phrase from its own SaveFileInfo.
                fileNode.EnableEncrypt = saveFileInfo.enableEncrypt;
                fileNode.PassPhrase = saveFileInfo.passPhrase;

                DataDict.Add(saveFileInfo.fileName, fileNode);
            }

            // From here on, LoadData, SaveData, DeleteData and SetSaveInfo act.
            m_initialized = true;
        }

        /// <summary>
        /// Works before InitSaveTree. If the folder does not exist, LoadInfo reads nothing and the
        /// Info node's current in-memory value is returned.
        /// </summary>
        public SaveInfoWithVersion GetSaveInfo(MultipleSaveFilesInfo multipleSaveFilesInfo)
        {
            if (Directory == null) Directory = Root.AddNewDirectoryWithInfo<SaveInfoWithVersion>(multipleSaveFilesInfo.directoryName);

            Directory.LoadInfo();
            return Directory.GetInfo();
        }


        public void SetSaveInfo(SaveInfoWithVersion info)
        {
            if (!m_initialized) return;

            // Only saveDate is overwritten; the caller's creationDate and version are written as
            // given.
            info.saveDate = DateTime.Now;
            Directory.SetInfo(info);
            Directory.GetFile(SaveUtility.Key_Info).Save();
        }

        /// <summary>
        /// 请在<b>准备好SaveInfo之后</b>进行存档。
        /// </summary>
        public void SetSaveInfo()
        {
            if (!m_initialized) return;
            
            // A creation date is stamped only when the in-memory Info is null. Without a prior
            // GetSaveInfo or SetInfo, a new date is stamped even if an Info file exists on disk.
            var info = Directory.GetInfo() ?? new()
            {
                creationDate = DateTime.Now
            };
            
            info.saveDate = DateTime.Now;
            info.version = Application.version;
            
            Directory.SetInfo(info);
            // Only the Info file is written here; data files are written through SaveData.
            Directory.GetFile(SaveUtility.Key_Info).Save();
        }

        #endregion

        #region Load

        /// <summary>
        /// Returns default when not initialised, when the name is unknown, or when the node's
        /// LoadData returns false.
        /// </summary>
        public TData LoadData(string fileName)
        {
            if (!m_initialized) return default;

            if (DataDict.TryGetValue(fileName, out var fileNode)
                && fileNode.LoadData())
            {
                return fileNode.DataObj;
            }

            return default;
        }

        #endregion

        #region Save

        /// <summary>
        /// Unknown file names are ignored without error.
        /// </summary>
        public void SaveData(string fileName, TData data)
        {
            if (!m_initialized) return;

            if (DataDict.TryGetValue(fileName, out var fileNode))
            {
                fileNode.DataObj = data;
                fileNode.Save();
            }
        }

        #endregion

        #region Delete

        public void DeleteData(string fileName)
        {
            if (!m_initialized) return;
            
            if (DataDict.TryGetValue(fileName, out var fileNode))
            {
                // The in-memory data is cleared before the file is deleted.
                fileNode.DataObj = default;
                fileNode.Delete();
            }
        }

        #endregion
    }
}
