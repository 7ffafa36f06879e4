using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utility
{
    public static class TransformEX
    {
        /// <summary>
        /// The transform at path, whose parts (split by '/') are each found at any depth below the
        /// one before; null when a part is not found.
        /// </summary>
        public static Transform FindDescendant(this Transform transform, string path)
        {
            foreach (var part in path.Split('/'))
            {
                transform = transform.FindChild_BFS(t => t.name == part);
                if (transform == null) return null;
            }
            return transform;
        }

        /// <summary>
        /// The first transform below this one, level by level, that matches; null when none does.
        /// </summary>
        public static Transform FindChild_BFS(this Transform transform, Func<Transform, bool> match)
        {
            var queue = new Queue<Transform>();
            queue.Enqueue(transform);
            while (queue.Count > 0)
            {
                foreach (Transform child in queue.Dequeue())
                {
                    if (match(child)) return child;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the transform onto the parent's position and rotation; with attach it also becomes
        /// the parent's child and so follows it.
        /// </summary>
        public static void ResetToParent(this Transform transform, Transform parent, bool attach)
        {
            if (attach) transform.SetParent(parent);
            transform.position = parent.position;
            transform.rotation = parent.rotation;
        }
    }
}
