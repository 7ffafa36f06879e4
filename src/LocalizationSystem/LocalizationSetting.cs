/*
 * Serialized and runtime settings for the localization system: a debug switch, the fallback
 * language pack and a map from system language to language pack. On init the setting scans every
 * LanguagePackSettingObject under Resources and rebuilds the language map from each pack's
 * language list. It then wraps the map as a read-only dictionary of runtime pack settings, which
 * LocalizationCenter looks up.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using Utility.Events;
using Utility.Serializable;
using Utility.SettingSystem;

namespace Utility.GameSystem.LocalizationSystem
{
    public class LocalizationSettingObject : SingletonSettingObject<LocalizationSetting>
    {
        public bool debugMode;
        public string localizationScriptName = "Localization";
        public LanguagePackSettingObject fallbackLanguagePack;

        public SerializableDictionary<SystemLanguage, LanguagePackSettingObject> languagePackMatches =
            new SerializableDictionary<SystemLanguage, LanguagePackSettingObject>();
    }

    public class LocalizationSetting : SingletonSetting<LocalizationSettingObject>
    {
        public bool DebugMode => SettingObject.debugMode;

        /// <summary>
        /// fallbackLanguagePack must be assigned, since each access calls GetSetting on it.
        /// </summary>
        public LanguagePackSetting FallbackLanguagePack => SettingObject.fallbackLanguagePack.GetSetting();

        public ReadOnlyDictionary<SystemLanguage, LanguagePackSetting> LanguagePackMatch { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();
            LoadAllAvailableLanguagePackSettingObject(SettingObject);
            // Null pack references map to null settings rather than being dropped, which is why
            // LocalizationCenter null-checks the values.
            LanguagePackMatch = SettingObject.languagePackMatches.ToReadOnlyDictionary(pair => pair.Key,
                pair =>
                {
                    if (pair.Value != null) return pair.Value.GetSetting();
                    else return null;
                });
        }

        private void LoadAllAvailableLanguagePackSettingObject(LocalizationSettingObject obj)
        {
            // The serialized map is cleared, so entries set by hand are replaced by what the
            // Resources scan finds.
            obj.languagePackMatches.Clear();
            foreach (var langPack in Resources.LoadAll<LanguagePackSettingObject>(""))
            {
                foreach (var lang in langPack.packLanguage)
                {
                    // When two packs list the same language, the one met later overwrites the
                    // earlier entry.
                    if (obj.languagePackMatches.ContainsKey(lang))
                    {
                        obj.languagePackMatches[lang] = langPack;
                    }
                    else
                    {
                        obj.languagePackMatches.Add(lang, langPack);
                    }
                }
            }
        }
    }
}
