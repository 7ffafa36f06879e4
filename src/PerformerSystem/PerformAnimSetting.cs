/*
 * Pairs a serialized animation clip entry with its runtime setting; an entry counts as valid only
 * when it holds a clip.
 */
using System;
using UnityEngine;
using Serializable = System.SerializableAttribute;
using NonSerialized = System.NonSerializedAttribute;
using UnityEngine.Scripting;

using ObjectModel = System.Collections.ObjectModel;
using UnityEngine.Serialization;
using Utility.SettingSystem;

namespace Utility.GameSystem.PerformerSystem
{
    [Serializable]
    public class PerformAnimSettingObject : SettingObject<PerformAnimSetting>
    {
        public override bool IsValid()
        {
            // Validity rests on the clip alone; the base check is not consulted.
            return anim != null;
        }

        public AnimationClip anim;
    }

    public class PerformAnimSetting : Setting<PerformAnimSettingObject>
    {

    }
}
