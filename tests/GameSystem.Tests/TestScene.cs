/*
 * Collects the GameObjects a test makes, either created here at a position or taken from an
 * existing component, and deactivates them all on Dispose; Near checks two vectors within 0.001 of
 * each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
    /// <summary>
    /// The GameObjects of one test, turned off at its end so that later frames do not step them.
    /// </summary>
    internal sealed class TestScene : IDisposable
    {
        private readonly List<GameObject> m_objects = new List<GameObject>();

        public GameObject Add(string name, Vector3 position = default)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.position = position;
            m_objects.Add(gameObject);
            return gameObject;
        }

        public T Add<T>(T component) where T : Component
        {
            m_objects.Add(component.gameObject);
            return component;
        }

        public void Dispose()
        {
            foreach (var gameObject in m_objects) gameObject.SetActive(false);
        }

        public static void Near(Vector3 expected, Vector3 actual)
        {
            // Distance is compared, not each axis, so the allowed error is a sphere of radius 1e-3
            // around expected.
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");
        }
    }
}
