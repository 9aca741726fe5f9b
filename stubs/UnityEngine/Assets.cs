// Stand-in for the engine's asset loading: Resources (objects the host registers by path, else blank
// placeholders for sound and art named by the path), AssetBundle files (local files whose text names their
// scenes, one per line) and WWW over local files (file:// URLs and plain paths; other URLs fail, no network).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        // A registered GameObject becomes a prefab asset (see EngineHost.MakePrefab): it never runs and scene loads keep it.
        internal static void Register(string path, Object obj)
        {
            var go = obj as GameObject;
            if (go != null && !go.isPrefabAsset) go.MakePrefabAsset();
            registered[path] = obj;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            if (registered.TryGetValue(path, out o)) return systemTypeInstance.IsInstanceOfType(o) ? o : null;
            return Placeholder(path, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.TrimEnd('/');
            var found = registered.Where(kv => (path == "" || kv.Key == path || kv.Key.StartsWith(path + "/")) && kv.Value is T)
                .OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => (T)kv.Value).ToArray();
            if (found.Length > 0) return found;
            var p = Placeholder(path, typeof(T)) as T;
            return p != null ? new[] { p } : new T[0];
        }

        // The same blank asset for the same path and type: a 1 s silent clip, a 4x4 texture or a sprite over one.
        static Object Placeholder(string path, Type type)
        {
            var key = type.Name + ":" + path;
            Object o;
            if (placeholders.TryGetValue(key, out o)) return o;
            if (type == typeof(AudioClip)) o = AudioClip.Create(path, 44100, 1, 44100, false);
            else if (type == typeof(Texture2D)) o = new Texture2D(4, 4);
            else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else return null;
            o.name = path;
            return placeholders[key] = o;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_IsDone = true, m_Progress = 1f }; }

        /// <summary>Every live object of the type, inactive ones and loaded assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.objects.SelectMany(go => new Object[] { go }.Concat(go.components))
                .Concat(Engine.assets).Concat(registered.Values.Where(o => !(o is GameObject))).Concat(placeholders.Values)
                .Where(o => o).OfType<T>().ToArray();
        }

        internal static void ResetState()
        {
            registered.Clear();
            placeholders.Clear();
            AudioSource.played.Clear();
            Microphone.ResetState();
        }
    }

    public sealed class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        internal string[] scenes = new string[0];
        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return FromBytes(File.ReadAllBytes(path), path);
        }

        // Each non-empty line names a scene, by name or by path ("Assets/Scenes/Forest.unity" holds "Forest").
        internal static AssetBundle FromBytes(byte[] bytes, string source)
        {
            var lines = Encoding.UTF8.GetString(bytes).Split('\n').Select(l => l.Trim()).Where(l => l != "");
            var b = new AssetBundle { name = Path.GetFileName(source), scenes = lines.Select(Path.GetFileNameWithoutExtension).ToArray() };
            loaded.Add(b);
            return b;
        }

        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); DestroyNow(); }
    }

    /// <summary>Reads a local file at once but reports done from the next frame on, as a download would.</summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int frame = Time.frameCount;
        readonly byte[] m_Bytes;
        readonly string m_Error;
        AssetBundle m_Bundle;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://")) m_Error = "Cannot connect to destination host";
            else if (!File.Exists(path)) m_Error = "Couldn't open file " + path;
            else m_Bytes = File.ReadAllBytes(path);
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return Time.frameCount > frame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? m_Error : null; } }
        public byte[] bytes { get { return isDone && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public AssetBundle assetBundle
        {
            get
            {
                if (ReferenceEquals(m_Bundle, null) && isDone && m_Bytes != null) m_Bundle = AssetBundle.FromBytes(m_Bytes, url);
                return m_Bundle;
            }
        }
        public void Dispose() { }
    }

    public static partial class EngineHost
    {
        /// <summary>Makes Resources.Load(path) return obj; a GameObject becomes a prefab asset, as MakePrefab does.</summary>
        public static void RegisterResource(string path, Object obj) { Resources.Register(path, obj); }
    }
}
