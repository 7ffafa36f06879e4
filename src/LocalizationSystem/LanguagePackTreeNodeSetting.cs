/*
 * Defines one serialized node of a language text tree with its key-to-text table. When the runtime
 * setting initializes, it wraps that table as a read-only dictionary, which LanguagePackNode
 * copies into its own Texts for leaf nodes.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using Utility.Serializable;
using Utility.TreeModel;

namespace Utility.GameSystem.LocalizationSystem
{
    [System.Serializable]
    public class LanguagePackTreeNodeSettingObject :
        BaseTreeNodeSettingObject<LanguagePackTreeNodeSettingObject, LanguagePackTreeNodeSetting>
    {
        public SerializableDictionary<string, string> textDictionary = new SerializableDictionary<string, string>();
    }

    public class LanguagePackTreeNodeSetting :
        BaseTreeNodeSetting<LanguagePackTreeNodeSetting, LanguagePackTreeNodeSettingObject>
    {
        public ReadOnlyDictionary<string, string> TextDictionary { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();
            TextDictionary = SettingObject.textDictionary.ToReadOnly();
        }
    }
}
