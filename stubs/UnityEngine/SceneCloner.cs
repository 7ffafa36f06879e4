// Part of the engine stand-in (not Unity API): Object.Instantiate's copy of a scene hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneCloner
    {
        public static Object Clone(Object original)
        {
            var source = original is Component c ? c.gameObject : original as GameObject;
            // Only GameObjects and components can be copied here; Unity's Instantiate also clones
            // assets such as a Material or a ScriptableObject.
            if (source == null) throw new NotSupportedException("Instantiate copies scene objects only: " + original);

            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, map);
            }

            foreach (var behaviour in map.Values.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.gameObject.activeInHierarchy) behaviour.Awaken();
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.m_components.Where(x => !(x is Transform)))
            {
                map[component] = copy.Attach(component.GetType());
            }

            foreach (var child in source.transform.m_children.ToArray()) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        // Unity copies the serialized fields (Resources.IsSerialized).
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Resources.IsSerialized(field)) field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out var copy) ? copy : obj;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (var i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                // Any other reference, such as a [Serializable] class instance, is shared by the
                // original and the copy here, while Unity gives the copy its own instance.
                default:
                    return value;
            }
        }
    }
}
