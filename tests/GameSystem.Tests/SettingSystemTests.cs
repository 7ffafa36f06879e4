/*
 * Writes language pack and localization assets as JSON, loads them through SettingCenter, and
 * checks lookup by type and key, the missing-key behaviour, JSON conversion by key, and settings
 * made lazily from setting objects built in code.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Utility.GameSystem.LocalizationSystem;
using Utility.SettingSystem;
using Xunit;

namespace GameSystem.Tests
{
    [Collection("Global")]
    public class SettingSystemTests
    {
        [Fact]
        public void SettingCenter_LoadsAssetsAndFindsThemByTypeAndKey()
        {
            TestAssets.WriteLanguagePacks();
            SettingCenter.LoadSettings();

            var zh = SettingCenter.GetSetting<LanguagePackSetting>("ZH");
            Assert.Equal(("ZH", "<zh/>"), (zh.Key, zh.FairyGuiXml));
            Assert.Equal(new[] { "EN", "ZH" }, SettingCenter.GetSettings<LanguagePackSetting>().Select(s => s.Key));
            var localization = SettingCenter.GetSetting<LocalizationSetting>();
            Assert.True(localization.DebugMode);
            Assert.Same(zh, localization.LanguagePackMatch[SystemLanguage.ChineseSimplified]);
            // With the second argument false a missing key gives null; by default it throws
            // KeyNotFoundException.
            Assert.Null(SettingCenter.GetSetting<LanguagePackSetting>("FR", false));
            Assert.Throws<KeyNotFoundException>(() => SettingCenter.GetSetting<LanguagePackSetting>("FR"));
            // By key in JSON, back to the same setting.
            var converter = new SettingConverter();
            Assert.Same(zh, JsonConvert.DeserializeObject<LanguagePackSetting>(JsonConvert.SerializeObject(zh, converter), converter));
        }

        public class NodeObject : SettingObject<NodeSetting>
        {
            public NodeObject() : base("node") { }
        }

        /// <summary>
        /// OnInit reads its own object's setting and already gets this instance, so the setting is
        /// registered before OnInit runs.
        /// </summary>
        public class NodeSetting : Setting<NodeObject>
        {
            public Setting seenInInit;

            protected override void OnInit() => seenInInit = SettingObject.GetSetting();
        }

        [Fact]
        public void GetSetting_OfObjectBuiltInCode_IsMadeOnceAndSeenByItsOwnInit()
        {
            var obj = new NodeObject();
            var setting = obj.GetSetting();
            Assert.Equal("node", setting.Key);
            Assert.Same(setting, setting.seenInInit);
            Assert.Same(setting, obj.GetSetting());
            // Passing true builds a fresh setting instead of returning the one made before.
            Assert.NotSame(setting, obj.GetSetting(true));
        }
    }
}
