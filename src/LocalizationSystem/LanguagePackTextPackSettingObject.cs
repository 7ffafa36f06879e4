/*
 * Pairs a serialized text tree with the name of the language pack it belongs to; the runtime
 * setting exposes only that pack name, while LanguagePackSetting reads the tree directly.
 */
using UnityEngine;
using Utility.SettingSystem;
using Utility.TreeModel;

namespace Utility.GameSystem.LocalizationSystem
{
    public class LanguagePackTextPackSettingObject : SettingScriptableObject<LanguagePackTextPackSetting>
    {
        public LanguagePackTreeSettingObject tree = new LanguagePackTreeSettingObject();
        public string textPackPath;

        public string languagePack;
    }

    public class LanguagePackTextPackSetting : Setting<LanguagePackTextPackSettingObject>
    {
        public string LanguagePack => SettingObject.languagePack;
    }
}
