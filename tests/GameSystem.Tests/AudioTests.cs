/*
 * Drives the audio players in a test scene and checks what their audio sources record. The
 * one-shot test reads the clip, volume and mixer group list kept by the source. The music tests
 * step frames with Frame.Step and, after each step, read the player's state, perform time and
 * remaining time along with the track source's volume. Time.timeScale is put back to 1 in a
 * finally block, since tests in one xUnit collection share these statics and never run in
 * parallel.
 */
using UnityEngine;
using UnityEngine.Audio;
using Utility.GameSystem.AudioSystem;
using Utility.TaskSystem;
using Xunit;
using static Utility.GameSystem.AudioSystem.MusicAudioPlayer;

namespace GameSystem.Tests
{
    [Collection("Global")]
    public class AudioTests
    {
        /// <summary>
        /// Only the length is set; the music tests use 10 s clips, so perform time and remaining
        /// time add up to 10.
        /// </summary>
        private static AudioClip Clip(float length) => new AudioClip { length = length };

        [Fact]
        public void AudioPlayer_PlaysOneShotAtScaledVolumeIntoItsGroup()
        {
            using var scene = new TestScene();
            var group = new AudioMixerGroup();
            var player = scene.Add(AudioPlayer.CreatePlayer("Sfx", group));
            player.volumeScale = 0.5f;
            var sfx = ScriptableObject.CreateInstance<SfxSettingObject>();
            sfx.clip = Clip(1);
            sfx.volumeScale = 0.8f;

            // The expected volume is the player's 0.5 times the setting's 0.8 times this call's
            // 0.5, which is 0.2.
            player.PlayOneShot(sfx.GetSetting(), 0.5f);
            // A null setting plays nothing, so exactly one shot is recorded.
            player.PlayOneShot(null);

            Assert.Equal((sfx.clip, 0.2f, group), Assert.Single(player.GetComponent<AudioSource>().PlayedOneShots));
        }

        [Fact]
        public void MusicAudioPlayer_FadesThroughItsStatesAndStopsAtTrackEnd()
        {
            using var scene = new TestScene();
            var group = new AudioMixerGroup();
            var player = scene.Add(MusicAudioPlayer.CreatePlayer("Music", group));
            var obj = ScriptableObject.CreateInstance<MusicSettingObject>();
            obj.clip = Clip(10);
            obj.volumeScale = 0.8f;
            var music = obj.GetSetting();
            var fade = new TweenParam(0.5f);
            // The player's first source carries the group given to CreatePlayer.
            Assert.Same(group, player.GetComponent<AudioSource>().outputAudioMixerGroup);

            Assert.True(player.Play(music, 0, fade));
            // The track sounds through the second source, read after Play, which the next check
            // shows routes into the same group.
            var source = player.gameObject.GetComponents<AudioSource>()[1];
            // Halfway through the 0.5 s fade the volume is half of 0.8, and the state already
            // reads Playing.
            Frame.Step(0.25f);
            Assert.Equal((MusicStates.Playing, 0.4f, group), (player.GetState(music), source.volume, source.outputAudioMixerGroup));
            Frame.Step(0.25f);
            // At the end of the fade the volume is the full 0.8, and 0.5 s played of the 10 s clip
            // leaves 9.5.
            Assert.Equal((0.8f, 0.5f, 9.5f), (source.volume, player.GetPerformTime(music), player.GetRemainingTime(music)));

            Assert.True(player.Pause(music, fade));
            // Pausing fades the same way downward, from 0.8 to 0.4 after the first quarter second.
            Frame.Step(0.25f);
            Assert.Equal((MusicStates.Pausing, 0.4f), (player.GetState(music), source.volume));
            Frame.Step(0.25f, 2);
            // Once the fade is over the state is Paused at volume 0, with perform time held at
            // 0.75.
            Assert.Equal((MusicStates.Paused, 0f, 0.75f), (player.GetState(music), source.volume, player.GetPerformTime(music)));

            Assert.True(player.Continue(music, fade));
            // Continue fades back up to 0.8 over the two steps, and perform time moves on from
            // 0.75 to 1.25.
            Frame.Step(0.25f, 2);
            Assert.Equal((MusicStates.Playing, 0.8f, 1.25f), (player.GetState(music), source.volume, player.GetPerformTime(music)));

            Assert.True(player.Stop(music, fade));
            // Stop with a fade reports Exiting at once, before any frame runs.
            Assert.Equal(MusicStates.Exiting, player.GetState(music));
            Frame.Step(0.25f, 2);
            // After the fade the source is stopped and its clip cleared.
            Assert.Equal((MusicStates.Stopped, false, null), (player.GetState(music), source.isPlaying, source.clip));

            // Played again from near its end, the track runs out and the perform stops.
            Assert.True(player.Play(music, 9.5f));
            Frame.Step(0.25f, 2);
            // Started at 9.5 with no fade, the track is still Playing after 0.5 s.
            Assert.Equal(MusicStates.Playing, player.GetState(music));
            Frame.Step(0.25f);
            // One more quarter second runs past the clip's end, so the perform stops with no time
            // left.
            Assert.Equal((MusicStates.Stopped, 0f), (player.GetState(music), player.GetRemainingTime(music)));
            // A start time equal to the 10 s length is refused.
            Assert.False(player.Play(music, 10));
        }

        [Fact]
        public void MusicAudioPlayer_FadesWhileTheTimeScaleIsZero()
        {
            using var scene = new TestScene();
            var player = scene.Add(MusicAudioPlayer.CreatePlayer("Music", null));
            var obj = ScriptableObject.CreateInstance<MusicSettingObject>();
            obj.clip = Clip(10);
            Time.timeScale = 0;
            try
            {
                Assert.True(player.Play(obj.GetSetting(), 0, new TweenParam(0.5f)));
                Frame.Step(0.25f);
                // At a time scale of 0 the fade still reaches half of the full volume of 1 after
                // 0.25 s, so the fade runs on time that the scale does not stop.
                Assert.Equal(0.5f, player.gameObject.GetComponents<AudioSource>()[1].volume);
            }
            finally
            {
                Time.timeScale = 1;
            }
        }
    }
}
