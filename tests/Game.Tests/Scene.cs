using System;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Each test starts from an empty scene and default language; tests run one at a time.</summary>
    public abstract class SceneTest : IDisposable
    {
        protected SceneTest()
        {
            Engine.Reset();
            LocalizeManager.Instance = new LocalizeManager();
        }

        public void Dispose() => Engine.Reset();

        protected static T Make<T>(string name = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
