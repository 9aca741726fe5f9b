// Stand-in for the engine's scene loading. Scenes are builders the host registers (build index = order of
// registration among scenes not held in an asset bundle; bundle scenes have index -1 and load only while a
// loaded AssetBundle names them). A load destroys every root object not kept by DontDestroyOnLoad at once
// (OnDisable/OnDestroy), then runs the builder. Async loads activate at the start of a later frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal class Entry { public string name; public Action build; public int index; public bool inBundle; }
        static readonly List<Entry> scenes = new List<Entry>();
        static readonly List<KeyValuePair<AsyncOperation, Entry>> pending = new List<KeyValuePair<AsyncOperation, Entry>>();
        internal static int loadedIndex;
        internal static string loadedName = "";

        internal static Entry Find(string name) { return scenes.FirstOrDefault(s => s.name == name); }
        internal static Entry Find(int index) { return index < 0 ? null : scenes.FirstOrDefault(s => s.index == index); }

        internal static void Register(string name, Action build, bool inBundle)
        {
            scenes.Add(new Entry { name = name, build = build, inBundle = inBundle, index = inBundle ? -1 : scenes.Count(s => !s.inBundle) });
        }

        static bool CanLoad(Entry e, string label)
        {
            if (e != null && (!e.inBundle || AssetBundle.loaded.Any(b => b.scenes.Contains(e.name)))) return true;
            Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        /// <summary>Queues an async load (null when the scene cannot be loaded); it activates in Tick.</summary>
        internal static AsyncOperation Request(Entry e, string label)
        {
            if (!CanLoad(e, label)) return null;
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<AsyncOperation, Entry>(op, e));
            return op;
        }

        internal static void LoadNow(string name) { var e = Find(name); if (CanLoad(e, name)) Load(e); }

        static void Load(Entry e)
        {
            foreach (var go in Engine.objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) go.DestroyNow();
            loadedIndex = e.index;
            loadedName = e.name;
            Time.levelLoadTime = Time.time;
            e.build();
        }

        /// <summary>Frame start: queued loads reach 0.9 and, in order, activate unless allowSceneActivation holds them.</summary>
        internal static void Tick()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                p.Key.m_Progress = 0.9f;
                if (!p.Key.allowSceneActivation) return;
                pending.RemoveAt(0);
                Load(p.Value);
                p.Key.m_Progress = 1f;
                p.Key.m_IsDone = true;
            }
        }

        internal static void ResetState()
        {
            scenes.Clear();
            pending.Clear();
            loadedIndex = 0;
            loadedName = "";
            AssetBundle.loaded.Clear();
            Application.ResetState();
        }
    }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Registers a scene builder; inBundle marks a scene that only a loaded AssetBundle provides.</summary>
        public static void RegisterScene(string name, Action build, bool inBundle = false) { SceneManagement.SceneManager.Register(name, build, inBundle); }

        /// <summary>Loads a registered scene now (as a synchronous load would, without waiting for the next frame).</summary>
        public static void LoadScene(string name) { SceneManagement.SceneManager.LoadNow(name); }
    }
}
