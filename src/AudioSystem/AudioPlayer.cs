/*
 * Plays one-shot sound effects through an AudioSource on its own GameObject, routed to a mixer
 * group. Awake either pushes an assigned group onto the source or reads the source's current group
 * back, so the field and the source agree after it runs.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Utility.GameSystem.AudioSystem
{
    public class AudioPlayer : MonoBehaviour
    {
        public float volumeScale = 1.0f;

        AudioSource m_audioSource;

        public AudioMixerGroup audioMixerGroup;

        /// <summary>
        /// AddComponent has run Awake before the mixer group is set, so Awake runs again to route
        /// the player's own source to the group.
        /// </summary>
        public static AudioPlayer CreatePlayer(string name, AudioMixerGroup mixerGroup)
        {
            AudioPlayer player = new GameObject(name).AddComponent<AudioPlayer>();
            player.audioMixerGroup = mixerGroup;
            player.Awake();
            return player;
        }

        protected virtual void Awake()
        {
            m_audioSource = gameObject.GetOrAddComponent<AudioSource>();
            if (audioMixerGroup != null)
            {
                m_audioSource.outputAudioMixerGroup = audioMixerGroup;
            }
            else
            {
                audioMixerGroup = m_audioSource.outputAudioMixerGroup;
            }
        }

        public void PlayOneShot(SfxSetting setting, float volumeScale = 1.0f)
        {
            if (setting == null || setting.Clip == null) { return; }
            // The three scales multiply: a setting scale of 0.5, a call scale of 0.8 and a player
            // scale of 1 give a volume of 0.4.
            float volume = (setting.VolumeScale * volumeScale) * this.volumeScale;
            m_audioSource.PlayOneShot(setting.Clip, volume);
        }

    }
}
