/*
 * Defines a music track's asset data, a grouping key, a clip and a volume scale, plus a setting
 * wrapper exposing the clip and scale read-only.
 */
using UnityEngine;
using Utility.SettingSystem;

namespace Utility.GameSystem.AudioSystem
{
    public class MusicSettingObject : SettingScriptableObject<MusicSetting>
    {
        public string groupingKey;
        public AudioClip clip;
        public float volumeScale = 1;
    }

    public class MusicSetting : Setting<MusicSettingObject>
    {
        public AudioClip Clip { get { return SettingObject.clip; } }
        public float VolumeScale { get { return SettingObject.volumeScale; } }
    }
}
