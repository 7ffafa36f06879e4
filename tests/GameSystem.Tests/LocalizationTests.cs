/*
 * Checks the localization centre against language packs written as test assets. After settings
 * load, it starts on EN. Switching to Chinese raises the change event once. A key the current pack
 * lacks is read from another pack, and one no pack has comes back as given. With no pack at all,
 * text and GUI XML come back as the key and an empty string. Each test writes its own assets and
 * then reloads both setting centres, so neither depends on what the other left behind.
 */
using UnityEngine;
using Utility.GameSystem.LocalizationSystem;
using Utility.SettingSystem;
using Xunit;

namespace GameSystem.Tests
{
    [Collection("Global")]
    public class LocalizationTests
    {
        [Fact]
        public void LocalizationCenter_SwitchesPackAndFallsBack()
        {
            TestAssets.WriteLanguagePacks();
            Application.systemLanguage = default;
            SettingCenter.LoadSettings();
            LocalizationCenter.LoadSettings(true);
            Assert.Equal("EN", LocalizationCenter.CurrentLanguage);

            int changes = 0;
            LocalizationCenter.E_OnLanguageChanged.Add(() => changes++);
            Assert.True(LocalizationCenter.SetLanguage(SystemLanguage.ChineseSimplified));
            // Asking again for the language already in use returns false and does not raise the
            // event, so the count stays at 1.
            Assert.False(LocalizationCenter.SetLanguage(SystemLanguage.ChineseSimplified));
            Assert.Equal(1, changes);

            Assert.Equal("你好", LocalizationCenter.GetText("UI", "Title", "hi"));
            Assert.Equal("Bye", LocalizationCenter.GetText("UI", "Title", "bye"));
            Assert.Equal("gone", LocalizationCenter.GetText("UI", "Title", "gone"));
            Assert.Equal("<zh/>", LocalizationCenter.GetGuiXmlContent());
        }

        [Fact]
        public void LocalizationCenter_WithNoPackGivesTheKeyAndEmptyXml()
        {
            TestAssets.NewFolder();
            TestAssets.Write("Localization", """{"$type":"Utility.GameSystem.LocalizationSystem.LocalizationSettingObject, Utility.GameSystem","debugMode":true,"fallbackLanguagePack":{"m_Name":"None"}}""");
            SettingCenter.LoadSettings();
            LocalizationCenter.LoadSettings(true);
            Assert.Equal(("hi", ""), (LocalizationCenter.GetText("UI", "Title", "hi"), LocalizationCenter.GetGuiXmlContent()));
        }
    }
}
