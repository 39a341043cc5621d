// Stand-in for UnityEngine.SceneManagement: scenes loaded from Scenes/<name>.json, single/additive, sync/async, unload, events.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int nextHandle;
        public readonly string name;
        public readonly int buildIndex;
        public readonly int handle = ++nextHandle;
        public readonly List<Transform> roots = new List<Transform>();
        public bool isLoaded;
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        /// <summary>
        /// The path is Scenes/&lt;name&gt;.json, not the asset path of a Unity scene file.
        /// </summary>
        public string path => name.Length == 0 ? "" : "Scenes/" + name + ".json";
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name => m_Data?.name;
        public string path => m_Data?.path;
        public int buildIndex => m_Data != null ? m_Data.buildIndex : -1;
        public bool isLoaded => m_Data != null && m_Data.isLoaded;
        public int handle => m_Data != null ? m_Data.handle : 0;
        public int rootCount => m_Data != null ? m_Data.roots.Count : 0;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            GetRootGameObjects(list);
            return list.ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (m_Data == null) return;
            foreach (Transform t in m_Data.roots) if (!t.m_GameObject.m_Destroyed) rootGameObjects.Add(t.m_GameObject);
        }
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public bool Equals(Scene other) => m_Data == other.m_Data;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        sealed class Op { public string name; public LoadSceneMode mode; public SceneData unload; public AsyncOperation async; public int frame; }
        static readonly List<Op> syncOps = new List<Op>();
        static readonly List<Op> asyncOps = new List<Op>();

        internal static string ScenesFolder => Path.Combine(AppContext.BaseDirectory, "Scenes");
        /// <summary>
        /// Build indices come from the ordinal sort of the JSON file names in the Scenes folder,
        /// not from an ordered build settings list as in Unity, so adding a file can shift every
        /// later index.
        /// </summary>
        static string[] SceneNames()
        {
            if (!Directory.Exists(ScenesFolder)) return new string[0];
            var names = new List<string>();
            foreach (string f in Directory.GetFiles(ScenesFolder, "*.json")) names.Add(Path.GetFileNameWithoutExtension(f));
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }
        static string NameOf(int buildIndex) { var n = SceneNames(); return buildIndex >= 0 && buildIndex < n.Length ? n[buildIndex] : null; }
        static bool Exists(string name, string what)
        {
            if (name != null && Array.IndexOf(SceneNames(), name) >= 0) return true;
            Debug.LogError("Scene '" + name + "' couldn't be " + what + " because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        public static int sceneCount => EngineLoop.scenes.Count;
        public static int sceneCountInBuildSettings => SceneNames().Length;
        public static Scene GetActiveScene() => new Scene(EngineLoop.active);
        public static Scene GetSceneAt(int index) => new Scene(EngineLoop.scenes[index]);
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in EngineLoop.scenes) if (s.name == name || s.path == name) return new Scene(s);
            return default(Scene);
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (SceneData s in EngineLoop.scenes) if (s.buildIndex == buildIndex) return new Scene(s);
            return default(Scene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.m_Data == EngineLoop.ddol) return false;
            SetActive(scene.m_Data);
            return true;
        }
        static void SetActive(SceneData s)
        {
            SceneData old = EngineLoop.active;
            EngineLoop.active = s;
            if (old != s) Raise(() => activeSceneChanged?.Invoke(new Scene(old), new Scene(s)));
        }

        // ---- loading ----
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Exists(sceneName, "loaded")) syncOps.Add(new Op { name = sceneName, mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Exists(sceneName, "loaded")) return null;
            var op = new Op { name = sceneName, mode = mode, async = new AsyncOperation(), frame = Time.s_FrameCount };
            asyncOps.Add(op);
            return op.async;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || scene.m_Data == EngineLoop.ddol) { Debug.LogError("Scene to unload is invalid"); return null; }
            if (EngineLoop.scenes.Count <= 1) { Debug.LogWarning("Unloading the last loaded scene " + scene.path + "(" + scene.name + "), is not supported. Please use SceneManager.LoadScene()/EditorSceneManager.OpenScene() to switch to another scene."); return null; }
            var op = new Op { unload = scene.m_Data, async = new AsyncOperation(), frame = Time.s_FrameCount };
            asyncOps.Add(op);
            return op.async;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A game object that is not a root is silently ignored in this stub, while Unity
            // throws an ArgumentException for it.
            if (go == null || !scene.isLoaded || go.transform.parent != null) return;
            EngineLoop.RemoveRoot(go);
            EngineLoop.AddRoot(go, scene.m_Data);
        }

        internal static void MoveToDontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go.m_Destroyed) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            if (go.m_IsAsset) return;
            if (EngineLoop.ddol == null) EngineLoop.ddol = new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
            if (go.m_Scene == EngineLoop.ddol) return;
            EngineLoop.RemoveRoot(go);
            EngineLoop.AddRoot(go, EngineLoop.ddol);
        }

        /// <summary>Runs the queued scene loads: sync ones now, async ones once a later frame has begun.</summary>
        internal static void ProcessOps()
        {
            while (syncOps.Count > 0)
            {
                Op o = syncOps[0];
                syncOps.RemoveAt(0);
                LoadNow(o.name, o.mode, null);
            }
            while (asyncOps.Count > 0)
            {
                Op o = asyncOps[0];
                if (o.frame >= Time.s_FrameCount) return;
                if (o.unload == null && !o.async.allowSceneActivation) { o.async.progress = 0.9f; return; }
                asyncOps.RemoveAt(0);
                if (o.unload != null) UnloadNow(o.unload, true);
                else LoadNow(o.name, o.mode, null);
                o.async.Complete();
            }
        }

        /// <summary>Loads a scene now. `pre` is an already created (active) scene to fill: the first scene at start-up.</summary>
        internal static SceneData LoadNow(string name, LoadSceneMode mode, SceneData pre)
        {
            SceneData s = pre;
            if (s == null)
            {
                if (mode == LoadSceneMode.Single)
                    foreach (SceneData old in EngineLoop.scenes.ToArray()) UnloadNow(old, false);
                s = new SceneData(name, Array.IndexOf(SceneNames(), name));
                EngineLoop.scenes.Add(s);
            }
            SceneData previous = EngineLoop.active;
            if (mode == LoadSceneMode.Single) { EngineLoop.active = s; EngineLoop.levelLoadTime = Time.time; }
            DataLoader.BuildScene(s, Path.Combine(ScenesFolder, name + ".json"));
            s.isLoaded = true;
            if (mode == LoadSceneMode.Single && pre == null) Raise(() => activeSceneChanged?.Invoke(new Scene(previous), new Scene(s)));
            Raise(() => sceneLoaded?.Invoke(new Scene(s), mode));
            return s;
        }

        internal static SceneData CreateFirst(string name)
        {
            var s = new SceneData(name, Array.IndexOf(SceneNames(), name));
            EngineLoop.scenes.Add(s);
            EngineLoop.active = s;
            return s;
        }

        static void UnloadNow(SceneData s, bool pickActive)
        {
            foreach (Transform root in s.roots.ToArray()) EngineLoop.DestroyNow(root.m_GameObject);
            s.roots.Clear();
            s.isLoaded = false;
            EngineLoop.scenes.Remove(s);
            if (EngineLoop.active == s)
            {
                if (pickActive && EngineLoop.scenes.Count > 0) SetActive(EngineLoop.scenes[0]);
                else if (pickActive) EngineLoop.active = null;
            }
            Raise(() => sceneUnloaded?.Invoke(new Scene(s)));
        }

        static void Raise(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void ResetState()
        {
            syncOps.Clear();
            asyncOps.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
