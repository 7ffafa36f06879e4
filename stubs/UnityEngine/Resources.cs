// Stand-in for UnityEngine.Resources (Unity engine host): loads assets written as JSON files from a resources folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// One asset a file, "path.json" under Folder: "$type" and the serialized fields, the file name
    /// as the asset name; an asset that another references is written inline.
    /// </summary>
    public static class Resources
    {
        private static string m_folder = "Resources";

        // Loaded assets by file, so every load of one asset gives the same object, as in Unity.
        private static readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        private static readonly JsonSerializer m_serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            // Unity overwrites a field with what the asset holds; it never adds to what a
            // constructor put there.
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ContractResolver = new UnityContractResolver(),
        });

        /// <summary>
        /// The resources folder, under the current directory by default (not in Unity's API);
        /// setting it forgets the assets loaded before.
        /// </summary>
        public static string Folder
        {
            get => m_folder;
            set
            {
                m_folder = value;
                m_loaded.Clear();
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return LoadFile(Path.Combine(m_folder, path + ".json")) as T;
        }

        /// <summary>
        /// All assets of type T in the folder at path and its subfolders, in file order.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(m_folder, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories)
                .OrderBy(f => f, StringComparer.Ordinal).Select(LoadFile).OfType<T>().ToArray();
        }

        private static Object LoadFile(string file)
        {
            file = Path.GetFullPath(file);
            if (m_loaded.TryGetValue(file, out var asset) || !File.Exists(file)) return asset;
            using (var reader = new JsonTextReader(File.OpenText(file)))
            {
                asset = m_serializer.Deserialize<Object>(reader);
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            return m_loaded[file] = asset;
        }

        // Unity's rule: public fields and [SerializeField] private ones, never [NonSerialized] or
        // readonly ones. Object.Instantiate copies the same fields.
        internal static bool IsSerialized(FieldInfo field) =>
            (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly;

        // Unity's rules for the fields (IsSerialized); a dictionary class is stored through its
        // fields like any other class.
        private class UnityContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                return typeof(IDictionary).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var type = objectType; type != null; type = type.BaseType)
                {
                    members.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(IsSerialized));
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }
}
