// Stand-in for UnityEngine.AudioSource (Unity engine host): playback state only, no sound. Its time
// runs in Frame.Step, and one-shots are recorded with their volume and mixer group.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool m_playing;
        private bool m_paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float time { get; set; }
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => m_playing && !m_paused;

        /// <summary>
        /// The one-shots played so far: clip, the volume heard (scale times source volume) and the
        /// mixer group (not Unity API).
        /// </summary>
        public List<(AudioClip clip, float volume, AudioMixerGroup group)> PlayedOneShots { get; } =
            new List<(AudioClip, float, AudioMixerGroup)>();

        public void Play()
        {
            m_playing = true;
            m_paused = false;
        }

        public void Pause() => m_paused = true;

        public void UnPause() => m_paused = false;

        public void Stop()
        {
            m_playing = m_paused = false;
            time = 0;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            PlayedOneShots.Add((clip, volumeScale * volume, outputAudioMixerGroup));
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying || !clip) return;
            time += deltaTime;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else Stop();
        }
    }
}
