/*
 * Holds the serialized data for one language pack and exposes it at runtime. The setting object
 * keeps the languages the pack serves, its text packs and the GUI XML string, and
 * LanguagePackSetting reads them through. On init the setting turns each text pack's tree into a
 * LanguagePackTreeSetting, which LanguagePack later builds its node tree from.
 */
using Utility.Serializable;
using UnityEngine;
using System.Collections.Generic;
using Utility.SettingSystem;
using Utility.TreeModel;

namespace Utility.GameSystem.LocalizationSystem
{
    public class LanguagePackSettingObject : SettingScriptableObject<LanguagePackSetting>
    {
        public string excelDirectory;
        public string fairyGuiXmlPath;
        public string fairyGuiXml;
        public List<SystemLanguage> packLanguage = new List<SystemLanguage>();
        public List<LanguagePackTextPackSettingObject> textPacks = new List<LanguagePackTextPackSettingObject>();

        public override bool IsValid()
        {
            // A pack counts as valid only when it names at least one language, has at least one
            // text pack and has non-blank GUI XML.
            return !packLanguage.IsNullOrEmpty() && !textPacks.IsNullOrEmpty() && fairyGuiXml.NotNullOrWhiteSpace();
        }
    }

    public class LanguagePackSetting : Setting<LanguagePackSettingObject>
    {
        public List<SystemLanguage> PackLanguage => SettingObject.packLanguage;

        public List<LanguagePackTreeSetting> TextPacks { get; } = new List<LanguagePackTreeSetting>();

        public string FairyGuiXml => SettingObject.fairyGuiXml;

        protected override void OnInit()
        {
            base.OnInit();
            // Cleared first so a repeated init rebuilds the list instead of appending the same
            // trees again.
            TextPacks.Clear();
            foreach (var textPack in SettingObject.textPacks)
            {
                TextPacks.Add(textPack.tree.GetSetting());
            }
        }
    }
}
