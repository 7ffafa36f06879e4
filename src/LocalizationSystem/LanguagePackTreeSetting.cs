/*
 * Binds the generic tree setting types to language text nodes, giving the serialized and runtime
 * tree types that each text pack holds and that LanguagePackNode is built from.
 */
using UnityEngine;
using Utility.Serializable;
using Utility.TreeModel;

namespace Utility.GameSystem.LocalizationSystem
{
    [System.Serializable]
    public class LanguagePackTreeSettingObject :
        BaseTreeSettingObject<LanguagePackTreeSetting, LanguagePackTreeNodeSettingObject>
    {
    }

    public class LanguagePackTreeSetting :
        BaseTreeSetting<LanguagePackTreeSettingObject, LanguagePackTreeNodeSetting>
    {
    }
}
