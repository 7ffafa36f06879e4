/*
 * Carries a directory name and its file list for MultipleFilesSaveManager.InitSaveTree. Both
 * constructors copy the given files into a new list, so later changes to the caller's collection
 * or array are not seen here.
 */
using System.Collections.Generic;

namespace Utility.GameSystem.SaveSystem
{
    public struct MultipleSaveFilesInfo
    {
        public string directoryName;
        public List<SaveFileInfo> saveFileInfos;


        public MultipleSaveFilesInfo(string name, ICollection<SaveFileInfo> fileInfos)
        {
            directoryName = name;
            saveFileInfos = new();
            saveFileInfos.AddRange(fileInfos);
        }

        public MultipleSaveFilesInfo(string name, params SaveFileInfo[] fileInfos)
        {
            directoryName = name;
            saveFileInfos = new();
            saveFileInfos.AddRange(fileInfos);
        }
    }
}
