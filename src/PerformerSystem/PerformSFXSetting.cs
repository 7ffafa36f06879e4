/*
 * Binds an audio clip to the trigger that starts it within a perform; the runtime setting exposes
 * both read-only.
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
    public class PerformSFXSettingObject : SettingObject<PerformSFXSetting>
    {
        public override bool IsValid()
        {
            return base.IsValid();
        }

        public AudioClip audioClip;
        /// <summary>
        /// By default the sound starts when the perform enters.
        /// </summary>
        public PerformTrigger trigger_start = PerformTrigger.TimePoint_OnEnter;
    }

    public class PerformSFXSetting : Setting<PerformSFXSettingObject>
    {
        public AudioClip AudioClip => SettingObject.audioClip;
        public PerformTrigger Trigger_Start => SettingObject.trigger_start;
    }
}
