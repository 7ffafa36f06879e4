using System.IO;
using UnityEngine;

namespace GameSystem.Tests
{
    /// <summary>
    /// Setting assets written as JSON files into a new temp resources folder.
    /// </summary>
    internal static class TestAssets
    {
        private const string Ns = "Utility.GameSystem.LocalizationSystem.";

        public static void NewFolder() => Resources.Folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// A new folder holding the LogicCenterSettingObject asset that UtilityInitializer.Init loads.
        /// </summary>
        public static void NewLogicFolder()
        {
            NewFolder();
            Write("LogicCenterSettingObject", """{"$type":"Utility.GameSystem.LogicFramework.LogicCenterSettingObject, Utility.GameSystem"}""");
        }

        public static void Write(string name, string json) => File.WriteAllText(Path.Combine(Resources.Folder, name + ".json"), json);

        /// <summary>
        /// Packs EN (English, the fallback) and ZH (ChineseSimplified), whose block "UI", item
        /// "Title" holds texts "hi" and "bye" in EN and only "hi" in ZH, and the localization asset.
        /// </summary>
        public static void WriteLanguagePacks()
        {
            NewFolder();
            Write("EN", Pack(SystemLanguage.English, "<en/>", "\"hi\",\"bye\"", "\"Hi\",\"Bye\""));
            Write("ZH", Pack(SystemLanguage.ChineseSimplified, "<zh/>", "\"hi\"", "\"你好\""));
            Write("Localization", $$$"""{"$type":"{{{Ns}}}LocalizationSettingObject, Utility.GameSystem","debugMode":true,"fallbackLanguagePack":{"m_Name":"EN"}}""");
        }

        private static string Pack(SystemLanguage language, string xml, string keys, string texts) =>
            $$$"""
            {"$type":"{{{Ns}}}LanguagePackSettingObject, Utility.GameSystem","packLanguage":["{{{language}}}"],"fairyGuiXml":"{{{xml}}}",
             "textPacks":[{"tree":{"root":{"key":"UI","children":[{"key":"Title","textDictionary":{"keys":[{{{keys}}}],"values":[{{{texts}}}]}}]}} }]}
            """;
    }
}
