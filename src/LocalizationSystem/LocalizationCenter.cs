/*
 * Keeps process-wide localization state: the active language pack, a fallback pack, built packs
 * cached by setting key and a cache of resolved strings. LoadSettings must run first; it reads
 * LocalizationSetting, builds the fallback pack and picks a pack from the system language.
 * Changing language goes through SetLanguagePack, which clears the string cache and raises
 * E_OnLanguageChanged. GetText and GetGuiXmlContent read the current pack, then the fallback, then
 * give a default, and they log misses only in debug mode.
 */
using Utility.SettingSystem;
using Utility.TreeModel;
using System.Collections.Generic;
using Utility.Events;
using UnityEngine;

namespace Utility.GameSystem.LocalizationSystem
{
    public static class LocalizationCenter
    {
        /// <summary>
        /// Public and writable, so setting it to false also makes the next plain LoadSettings call
        /// reload.
        /// </summary>
        public static bool IsLoaded;
        public static bool DebugMode => LocalizationSetting.DebugMode;
        public static EventX E_OnLanguageChanged { get; } = new EventX();

        public static readonly Dictionary<string, LanguagePack> LanguagePacks = new Dictionary<string, LanguagePack>();

        private static LanguagePack _fallbackPack;
        private static LanguagePack _currentPack;

        public static string CurrentLanguage { get; private set; }

        private static LocalizationSetting _localizationSetting;

        /// <summary>
        /// Fetched on first use and kept; LoadSettings resets and refetches it so a reload sees the
        /// current setting.
        /// </summary>
        private static LocalizationSetting LocalizationSetting =>
            _localizationSetting ?? (_localizationSetting = SettingCenter.GetSetting<LocalizationSetting>());

        public static void LoadSettings(bool forceReload = false)
        {
            // A second call without forceReload does nothing, while LoadSettings(true) rebuilds
            // the packs and picks the language again.
            if (IsLoaded && !forceReload) return;
            IsLoaded = true;
            _localizationSetting = null;
            _localizationSetting = SettingCenter.GetSetting<LocalizationSetting>();
            // Packs, texts and the language chosen from an old setting go, so a forced reload
            // builds and sets the packs again.
            LanguagePacks.Clear();
            loadedStringDictionary.Clear();
            CurrentLanguage = null;
            _currentPack = null;
            // The fallback pack goes through the same lookup as other packs, so it is found only
            // if its setting also appears among the LanguagePackMatch values; otherwise
            // _fallbackPack is null.
            _fallbackPack = GetLanguagePack(LocalizationSetting.FallbackLanguagePack.Key);


            SetLanguageFromSystem();
            Debug.Log("Localization settings loaded");
        }

        private static LanguagePack GetLanguagePack(string languagePackSettingKey)
        {
            // Blank keys return null without touching the cache.
            if (string.IsNullOrWhiteSpace(languagePackSettingKey))
                return null;
            if (!LanguagePacks.TryGetValue(languagePackSettingKey, out var result))
            {
                // A null result from BuildPack is cached too, so an unknown key is not searched
                // again until the cache is cleared.
                result = BuildPack(languagePackSettingKey);
                LanguagePacks[languagePackSettingKey] = result;
                Debug.Log("Language pack loaded: " + languagePackSettingKey);
            }

            return result;
        }

        private static LanguagePack BuildPack(string languagePackSettingKey)
        {
            LanguagePackSetting setting = null;
            // Several languages can map to the same setting, so the scan does not stop at the
            // first hit; null entries are skipped by the null-conditional, and the last setting
            // with a matching key wins.
            foreach (var s in LocalizationSetting.LanguagePackMatch.Values)
            {
                if (s?.Key == languagePackSettingKey) setting = s;
            }

            if (setting == null) return null;

            var result = new LanguagePack(setting);
            return result;
        }

        private static bool SetLanguagePack(string languagePackSettingKey)
        {
            // Does nothing when the language is unchanged, so listeners fire only on a real
            // switch. A forced LoadSettings clears the language first, so it sets the pack again.
            if (CurrentLanguage != languagePackSettingKey)
            {
                CurrentLanguage = languagePackSettingKey;
                // CurrentLanguage is set even when no pack is found, which leaves _currentPack
                // null; GetText and GetGuiXmlContent then report that there is no current pack.
                _currentPack = GetLanguagePack(languagePackSettingKey);
                // Without this, strings cached under the old language would keep being returned.
                loadedStringDictionary.Clear();
                E_OnLanguageChanged.Invoke();
                Debug.Log("Current language pack set to: " + languagePackSettingKey);
                return true;
            }

            return false;

        }

        public static bool SetLanguageFromSystem()
        {
            // A system language with no match falls back to the fallback pack's key; the result is
            // true only when the language actually changed.
            if (LocalizationSetting.LanguagePackMatch.TryGetValue(Application.systemLanguage,
                out var languagePackSetting))
            {
                return SetLanguagePack(languagePackSetting.Key);
            }

            return SetLanguagePack(LocalizationSetting.FallbackLanguagePack.Key);
        }

        public static bool SetLanguage(SystemLanguage language)
        {
            // Same lookup as SetLanguageFromSystem, but for a language the caller chooses.
            if (LocalizationSetting.LanguagePackMatch.TryGetValue(language,
                out var languagePackSetting))
            {
                return SetLanguagePack(languagePackSetting.Key);
            }

            return SetLanguagePack(LocalizationSetting.FallbackLanguagePack.Key);
        }
        /// <summary>
        /// Resolved strings keyed by the three lookup arguments. Fallback results and returned keys
        /// are stored as well, so a miss is logged once per language change or reload.
        /// </summary>
        private static readonly Dictionary<(string blockName, string itemId, string textKey), string>
            loadedStringDictionary =
                new Dictionary<(string blockName, string itemId, string textKey), string>();

        public static string GetText(string blockName, string itemId, string textKey)
        {
            if (loadedStringDictionary.TryGetValue((blockName, itemId, textKey), out var cacheText))
            {
                return cacheText;
            }

            // Block name and item id are combined into the path walked from the pack root;
            // GetText("Menu", "Start", "Title") reads key Title from the node at the path combined
            // from Menu and Start.
            var blockPath = TreeNodeUtility.CombinePath(blockName, itemId);
            string text = null;
            if (_currentPack != null)
            {
                // A miss in the current pack tries the fallback pack; with no current pack, the
                // fallback is not consulted at all.
                text = _currentPack.GetText(blockPath, textKey);
                if (text == null)
                {
                    OnGetTextFail(_currentPack, blockPath, textKey);
                    text = _fallbackPack.GetText(blockPath, textKey);
                }
            }
            else
            {
                OnNoCurrentLanguagePack();
            }

            if (text == null)
            {
                OnGetTextFail(_fallbackPack, blockPath, textKey);
                // As a last resort the text key itself is returned, so callers still get a
                // non-null string.
                text = textKey;
            }

            loadedStringDictionary.Add((blockName, itemId, textKey), text);
            return text;
        }

        public static string GetGuiXmlContent()
        {
            // Unlike GetText, this gives an empty string rather than a key when neither pack has
            // content, and the result is not cached.
            string content = "";
            if (_currentPack != null)
            {
                content = _currentPack.FairyGuiXml;
                if (content.IsNullOrEmpty())
                {
                    OnGetGuiXmlFail(_currentPack);
                    content = _fallbackPack.FairyGuiXml;
                }
            }
            else
            {
                OnNoCurrentLanguagePack();
            }

            if (content.IsNullOrEmpty())
            {
                OnGetGuiXmlFail(_fallbackPack);
                content = "";
            }

            return content;
        }

        private static void OnNoCurrentLanguagePack()
        {
            // All three failure handlers only log, and only when the setting's debug mode is on.
            if (DebugMode)
            {
                Debug.LogWarning("[Localization]No current language pack");
            }
        }

        private static void OnGetTextFail(LanguagePack pack, string blockPath, string textKey)
        {
            if (DebugMode)
            {
                Debug.LogWarning("[Localization]Failed on get text: " + blockPath + ":" + textKey + " from pack " +
                                  pack?.Key);
            }
        }

        private static void OnGetGuiXmlFail(LanguagePack pack)
        {
            if (DebugMode)
            {
                Debug.LogWarning("[Localization]Failed on get GUI xml content from pack " + pack?.Key);
            }
        }
    }
}
