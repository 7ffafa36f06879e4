/*
 * Holds a performer's resources, generated assets, events and list of performs, and at init builds
 * the lookups used to find a perform by key or by position. OnInit first points every perform back
 * at this performer, which each perform's own init needs for its event keys. It then builds the
 * perform list, a key dictionary, the default pose and an index map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Serializable = System.SerializableAttribute;
using NonSerialized = System.NonSerializedAttribute;
using UnityEngine.Scripting;

using ObjectModel = System.Collections.ObjectModel;
using UnityEngine.Serialization;
using Utility.SettingSystem;

namespace Utility.GameSystem.PerformerSystem
{
    public class PerformerSettingObject : SettingScriptableObject<PerformerSetting>
    {
        [Serializable]
        public class Resources
        {
            public List<GameObject> models = new List<GameObject>();
            public List<AnimationClip> animations = new List<AnimationClip>();
            public List<VFXPerformObject> vfxObjects = new List<VFXPerformObject>();
            public List<Material> materials = new List<Material>();
            public List<AudioClip> audioClips = new List<AudioClip>();
        }
        [Serializable]
        public class GenerationSetting
        {
            public Utility.Serializable.SerializableType performerType = typeof(Performer);
            public Type GetPerformerType()
            {
                var type = performerType.Value;
                // Falls back to Performer when no type is stored or the stored type does not
                // derive from Performer.
                return type != null && type.IsSubclassOf(typeof(Performer)) ? type : typeof(Performer);
            }
        }
        [Serializable]
        public class Generated
        {
            public RuntimeAnimatorController animController;
            public GameObject prefab;
        }

        public Resources resources = new Resources();
        public Generated generated = new Generated();
        public GenerationSetting generationSetting = new GenerationSetting();

        public string matchKey = string.Empty;
        public List<string> customEvents = new List<string>();
        public string defaultPerform = string.Empty;
        public List<PerformSettingObject> performs = new List<PerformSettingObject>();

        /// <summary>
        /// Events come only from customEvents.
        /// </summary>
        public void CollectEvents(ICollection<string> collection)
        {
            collection.AddRangeOrNull(customEvents);
        }
        public string[] CollectEvents()
        {
            using (var tempList = Buffers.SpawnList<string>())
            {
                CollectEvents(tempList);
                return tempList.ToArray();
            }
        }
    }

    public class PerformerSetting : Setting<PerformerSettingObject>
    {
        public GameObject Prefab => SettingObject.generated.prefab;
        public ReadOnlyCollection<string> Events { get; private set; }
        public ReadOnlyCollection<PerformSetting> Performs { get; private set; }
        public ReadOnlyDictionary<string, PerformSetting> PerformDict { get; private set; }
        public PerformSetting DefaultPose { get; private set; }
        public ReadOnlyDictionary<PerformSetting, int> PerformIndices { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();

            // Runs before the perform settings are built, so each PerformSetting.OnInit can read
            // this performer's events.
            foreach (var p in SettingObject.performs)
            {
                p.performer = SettingObject;
            }
            Performs = SettingUtility.TakeSettings(SettingObject.performs, true, false).ToReadOnly();
            PerformDict = Performs.ToReadOnlyDictionary(a => a.Key, a => a);
            // Looked up by the defaultPerform key among the built performs.
            DefaultPose = PerformDict.TryGetValue(SettingObject.defaultPerform);
            // Maps each perform to its position in Performs; for example, the third perform maps
            // to 2.
            PerformIndices = Enumerable.Range(0, Performs.Count).ToReadOnlyDictionary(i => Performs[i], i => i);
            
            // Taken directly from customEvents, in list order.
            Events = SettingObject.customEvents.ToReadOnly();
        }

        /// <summary>
        /// Returns -1 for a perform that is not in this performer's list.
        /// </summary>
        public int GetPerformIndex(PerformSetting perform)
        {
            return PerformIndices.TryGetValue(perform, out var index) ? index : -1;
        }
        public PerformSetting GetPerform(int index)
        {
            return Performs.TryGet(index);
        }
        public PerformSetting GetPerform(string key)
        {
            return PerformDict.TryGetValue(key);
        }
    }
}
