/*
 * Same layout for sound effects: the asset holds a grouping key, clip and volume scale, and the
 * setting exposes the clip and scale.
 */
using UnityEngine;
using Utility.SettingSystem;

namespace Utility.GameSystem.AudioSystem
{
    public class SfxSettingObject : SettingScriptableObject<SfxSetting>
    {
        public string groupingKey;
        public AudioClip clip;
        public float volumeScale = 1;
    }

    public class SfxSetting : Setting<SfxSettingObject>
    {
        public AudioClip Clip { get { return SettingObject.clip; } }
        public float VolumeScale { get { return SettingObject.volumeScale; } }
    }
}
