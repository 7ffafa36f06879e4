// Stand-in for UnityEngine.Application (Unity engine host): the paths, version and language the project reads.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// A folder of this machine; the host (or a test) may point it elsewhere.
        /// </summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Path.GetTempPath(), "GameSystem", "PersistentData");

        public static string version { get; set; } = "1.0";

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    }
}
