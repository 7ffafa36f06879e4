/*
 * Writes one object to a file as JSON and reads it back, optionally through an encrypting stream
 * keyed by a pass phrase. A save writes a ".temp" sibling first and then moves it into place,
 * keeping the previous file as ".backup" when one existed. The temp file is deleted afterwards
 * either way. A load tries the main file, can retry it with the opposite encryption setting, and
 * can fall back to the backup file.
 */
using System;
using System.IO;
using Utility.CryptoSystem;
using Utility.Json;
using Debug = UnityEngine.Debug;

namespace Utility.GameSystem.SaveSystem.Internal
{
    /// <summary>
    /// 存读档运作工具类
    /// </summary>
    public static class SaveUtility
    {
        /// <summary>
        /// IsInfo treats a file as the info file only when its name is exactly this string.
        /// </summary>
        public const string Key_Info = "Info";
        public const string Suffix_BackUp = ".backup";

        public static bool IsInfo(string fileName)
        {
            return fileName == Key_Info;
        }

        public static bool IsBackUp(string fileName)
        {
            return fileName.EndsWith(Suffix_BackUp);
        }

        public static FileInfo GetBackUp(FileInfo info)
        {
            // For example, "save.dat" maps to "save.dat.backup" in the same directory.
            return new FileInfo(info.FullName + Suffix_BackUp);
        }

        /// <summary>
        /// 将数据持久化保存
        /// </summary>
        public static void SaveObjToFile(FileInfo fileInfo, object obj, Type objType, bool encrypt,
            string passPhrase)
        {
            if (fileInfo == null)
                throw new ArgumentNullException(nameof(fileInfo));

            if (fileInfo.Directory == null)
                throw new NullReferenceException("Directory");

            if (!fileInfo.Directory.Exists)
                fileInfo.Directory.Create(); //创建目录

            // The data is written to this sibling first, so a failed write leaves the existing
            // file untouched.
            var tmpFileInfo = new FileInfo(fileInfo.FullName + ".temp");

            try
            {
                using (var writeStream = tmpFileInfo.Create())
                {
                    if (encrypt)
                    {
                        // The salt and IV are written ahead of the JSON, and the reader takes them
                        // back in the same order before deserializing.
                        using (var cs = new CryptoStreamScope(writeStream, passPhrase))
                        using (var sw = new StreamWriter(cs.GetWriteStream()))
                        {
                            cs.WriteSaltAndIV();
                            JsonUtility.Serializer.Serialize(sw, obj, objType);
                        }
                    }
                    else
                    {
                        using (var sw = new StreamWriter(writeStream))
                        {
                            JsonUtility.Serializer.Serialize(sw, obj, objType);
                        }
                    }
                }

                // Replace moves the temp file over the target and moves the old target to the
                // backup path, overwriting any earlier backup.
                if (fileInfo.Exists)
                {
                    tmpFileInfo.Replace(fileInfo.FullName, fileInfo.FullName + Suffix_BackUp);
                }
                else
                {
                    // On the first save there is nothing to back up, so the temp file is copied
                    // into place.
                    tmpFileInfo.CopyTo(fileInfo.FullName, true);
                }
            }
            finally
            {
                // Runs on success and on failure. After Replace the temp file is already gone, and
                // FileInfo.Delete does not throw for a missing file.
                tmpFileInfo.Delete();
            }
        }

        /// <summary>
        /// 从文件中读取数据
        /// </summary>
        public static bool LoadObjFromFile(FileInfo fileInfo, Type objType, out object obj, bool encrypt,
            string passPhrase, bool tryFallback,
            bool tryBackup)
        {
            // A missing file returns false at once. A read error is logged, and may be retried
            // once with the encryption flag flipped.
            bool TryLoad(FileInfo _fileInfo, bool _encrypt, bool _tryFallback, out object result)
            {
                if (_fileInfo.Exists)
                {
                    try
                    {
                        using (var writeStream = _fileInfo.Open(FileMode.Open))
                        {
                            if (_encrypt)
                            {
                                using (var cs = new CryptoStreamScope(writeStream, passPhrase))
                                {
                                    cs.ReadSaltAndIV();
                                    using (var sr = new StreamReader(cs.GetReadStream()))
                                    {
                                        result = JsonUtility.Serializer.Deserialize(sr, objType);
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                using (var sr = new StreamReader(writeStream))
                                {
                                    result = JsonUtility.Serializer.Deserialize(sr, objType);
                                    return true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("Load file failed: " + _fileInfo.FullName + "\n" + ex);
                    }

                    // The retry passes false for the fallback, so each file gets at most two
                    // attempts. For example, encrypt true first tries decrypting, then reading the
                    // file as plain JSON.
                    if (_tryFallback)
                    {
                        return TryLoad(_fileInfo, !_encrypt, false, out result);
                    }
                }

                result = null;
                return false;
            }

            obj = null;
            bool loaded = TryLoad(fileInfo, encrypt, tryFallback, out obj);
            // The backup is tried only when the main file failed and tryBackup is set, so a load
            // makes at most four attempts in all.
            if (!loaded & tryBackup)
            {
                loaded = TryLoad(GetBackUp(fileInfo), encrypt, tryFallback, out obj);
            }

            return loaded;
        }
    }
}
