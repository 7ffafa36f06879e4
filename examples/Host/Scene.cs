/*
 * Runs the scene part of the example in order: titles in two languages, a small tiled map, two
 * audio players, and then GameObjects whose MonoBehaviours are advanced by Frame.Step. Input and
 * components are all set up before the frames are stepped, because the last prints read what those
 * frames changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Utility.GameSystem.AudioSystem;
using Utility.GameSystem.CameraSystem;
using Utility.GameSystem.LocalizationSystem;
using Utility.GameSystem.Miscellaneous;
using Utility.GameSystem.TilingSystem;
using Utility.GridSystem;
using Utility.Random;
using Utility.TaskSystem;

namespace Host
{
    /// <summary>
    /// Does the scene's part: texts in two languages, a small tiled map, and GameObjects with the
    /// framework's MonoBehaviours stepped over frames.
    /// </summary>
    public static class Scene
    {
        public static void Run()
        {
            LocalizationCenter.SetLanguage(SystemLanguage.English);
            Console.WriteLine($"Title ({LocalizationCenter.CurrentLanguage}): {LocalizationCenter.GetText("UI", "Title", "start")}");
            // Switching the language changes what GetText returns for the same table and keys, and
            // it changes the CurrentLanguage shown in the label.
            LocalizationCenter.SetLanguage(SystemLanguage.ChineseSimplified);
            Console.WriteLine($"Title ({LocalizationCenter.CurrentLanguage}): " +
                              $"{LocalizationCenter.GetText("UI", "Title", "start")}, " +
                              LocalizationCenter.GetText("UI", "Title", "quit"));

            var atlas = new SquareAdjacencyTilingAtlasSettingObject<string>();
            // Each pattern of the atlas gets one tile named after its id, so each printed tile
            // shows which pattern was picked for that cell.
            foreach (var pattern in atlas.patternList) pattern.tileGroup.AddTile("tile" + pattern.patternId);
            // Three cells marked true form an L: the origin, its neighbour to the right and its
            // neighbour above.
            var map = new Dictionary<SquareGridCoord, bool>
            {
                [new SquareGridCoord(0, 0)] = true, [new SquareGridCoord(1, 0)] = true, [new SquareGridCoord(0, 1)] = true,
            };
            var tiles = new Dictionary<SquareGridCoord, SquareTileRotationPair<string>>();
            // The result is written into the tiles dictionary that is passed in; the random source
            // gets a fixed seed.
            atlas.GetSetting().GetTileMap(map, tiles, false, new SystemRandom(1));
            foreach (var tile in tiles) Console.WriteLine($"Tile at ({tile.Key.x}, {tile.Key.y}): {tile.Value.obj} turned {tile.Value.rotation.DirCode}");

            // Both players share this one Master group.
            var group = new AudioMixerGroup { name = "Master" };
            var sfx = ScriptableObject.CreateInstance<SfxSettingObject>();
            sfx.clip = new AudioClip { name = "Click", length = 0.2f };
            var music = ScriptableObject.CreateInstance<MusicSettingObject>();
            music.clip = new AudioClip { name = "Theme", length = 60 };
            var sfxPlayer = AudioPlayer.CreatePlayer("Sfx", group);
            var musicPlayer = MusicAudioPlayer.CreatePlayer("Music", group);
            sfxPlayer.PlayOneShot(sfx.GetSetting(), 0.5f);
            musicPlayer.Play(music.GetSetting(), 0, new TweenParam(1));

            // A flat collider with no height is laid out as the ground.
            new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(100, 0, 100);
            // The MainCamera tag lets lookups of the main camera, such as Camera.main, find this
            // one.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 10, -10);
            camera.transform.rotation = Quaternion.Euler(45, 0, 0);
            camera.AddComponent<CameraControl>();
            var marker = new GameObject("Marker").AddComponent<Transform_LookAtCamera>();
            var smoke = new GameObject("Smoke") { transform = { localScale = new Vector3(2, 3, 1) } };
            var particle = smoke.AddComponent<ParticleSystem>();
            var byScale = smoke.AddComponent<Particle_MainByScale>();
            // With this option on, the smoke's scale of (2, 3, 1) drives its start speed, and the
            // last print shows the resulting multiplier.
            byScale.startSpeed_enabled = true;
            // The axis and the key are set before stepping, so the components see a held
            // horizontal axis and a pressed F during the frames.
            Input.SetAxis("Horizontal", 1);
            Input.SetKey(KeyCode.F, true);
            Frame.Step(0.1f, 10);

            // These lines run after the frames, so they show the one-shots played, the music's
            // state and play time, where the camera moved and where the marker faces.
            Console.WriteLine($"Sfx: {sfxPlayer.GetComponent<AudioSource>().PlayedOneShots.Count} one-shot; " +
                              $"music {musicPlayer.GetState(music.GetSetting())} " +
                              $"at {musicPlayer.GetPerformTime(music.GetSetting()):F1} s");
            Console.WriteLine($"Camera at {camera.transform.position}, marker faces {marker.transform.forward}");
            Console.WriteLine($"Smoke start speed x{particle.main.startSpeedMultiplier} from its scale");
        }
    }
}
