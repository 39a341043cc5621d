// Stand-in for Unity's player loop: the object world, lifecycle messages by name, coroutines, Invoke, destruction, frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        // ---- hooks for the other parts of the stand-in ----
        /// <summary>Raised each frame after time advances and scene operations, before Start/Update (input, finished web requests).</summary>
        public static event Action BeforeUpdate;
        /// <summary>Raised by Engine.Quit after everything is destroyed: clear static state.</summary>
        public static event Action OnReset;

        sealed class PendingItem { public Task task; public DateTime deadline; }
        static readonly List<PendingItem> pending = new List<PendingItem>();
        /// <summary>A task in flight (web request) that a non-real-time frame waits for, up to timeoutSeconds (10 s when &lt;= 0).</summary>
        public static void AddPending(Task task, float timeoutSeconds)
        {
            lock (pending) pending.Add(new PendingItem { task = task, deadline = DateTime.UtcNow.AddSeconds(timeoutSeconds > 0 ? timeoutSeconds : 10) });
        }
        static void WaitPending()
        {
            PendingItem[] items;
            lock (pending) items = pending.ToArray();
            foreach (var p in items)
            {
                TimeSpan left = p.deadline - DateTime.UtcNow;
                if (left > TimeSpan.Zero) { try { p.task.Wait(left); } catch (Exception) { } }
            }
            lock (pending) pending.RemoveAll(p => p.task.IsCompleted || DateTime.UtcNow >= p.deadline);
        }

        // ---- world state ----
        internal static readonly List<SceneData> scenes = new List<SceneData>();   // loaded scenes, in load order
        internal static SceneData active, ddol;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        sealed class InvokeItem { public MonoBehaviour owner; public string method; public float at, repeat; public bool gone; }
        static readonly List<InvokeItem> invokes = new List<InvokeItem>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static int building;      // > 0 while scene/prefab data or a clone is being built: no messages
        internal static float levelLoadTime;
        static int passTick;

        internal static SceneData ActiveOrDefault()
        {
            if (active == null) { active = new SceneData("", -1) { isLoaded = true }; scenes.Add(active); }
            return active;
        }

        internal static void AddRoot(GameObject go) => AddRoot(go, null);
        internal static void AddRoot(GameObject go, SceneData scene)
        {
            if (scene == null) scene = ActiveOrDefault();
            SetSceneOfTree(go, scene, false);
            scene.roots.Add(go.m_Transform);
        }
        internal static void RemoveRoot(GameObject go) { go.m_Scene?.roots.Remove(go.m_Transform); }
        internal static List<Transform> RootList(GameObject go) => go.m_IsAsset ? null : go.m_Scene?.roots;
        internal static void SetSceneOfTree(GameObject go, SceneData scene, bool asset)
        {
            go.m_Scene = scene;
            go.m_IsAsset = asset;
            foreach (Transform c in go.m_Transform.m_Children) SetSceneOfTree(c.m_GameObject, scene, asset);
        }

        internal static bool IsLive(GameObject go) => go != null && !go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy;

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (building == 0) RefreshBehaviour(mb);
            }
        }

        internal static void RefreshComponent(Behaviour b)
        {
            if (building == 0 && b is MonoBehaviour mb) RefreshBehaviour(mb);
        }

        /// <summary>Brings every script of the tree in line with its active/enabled state (Awake, OnEnable, OnDisable).</summary>
        internal static void Refresh(GameObject go)
        {
            if (building > 0 || go == null || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_Parent == go.m_Transform) Refresh(ch.m_GameObject);
        }

        static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (IsLive(mb.m_GameObject))
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Send(mb, "Awake");
                    if (mb.m_Destroyed || !IsLive(mb.m_GameObject)) return;
                }
                if (mb.m_Enabled && !mb.m_OnEnabled) { mb.m_OnEnabled = true; Send(mb, "OnEnable"); }
                else if (!mb.m_Enabled && mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
            }
            else
            {
                if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
                if (!IsLive(mb.m_GameObject)) StopAll(mb);
            }
        }

        // ---- messages by name ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls the named method (any access) if the script has it; exceptions are logged, as Unity does.</summary>
        internal static object Send(Object target, string name, params object[] args)
        {
            int argc = args == null ? 0 : args.Length;
            MethodInfo m = FindMethod(target.GetType(), name, argc);
            if (m == null && argc == 1 && args[0] == null) { m = FindMethod(target.GetType(), name, 0); args = null; }
            if (m == null) return null;
            try { return m.Invoke(target, argc == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void SendToAll(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && IsLive(mb.m_GameObject)) Send(mb, name, args);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            owner.m_Coroutines.Add(co);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.m_Done) return;
                co.m_Child = null;
                co.m_AutoChild = false;
                bool more;
                try { more = co.m_Routine.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (co.m_Done) return;
                if (!more) { Finish(co); return; }
                object y = co.m_Routine.Current;
                co.m_Wait = y;
                co.m_YieldFrame = Time.s_FrameCount;
                co.m_YieldTick = passTick;
                if (y is WaitForSeconds ws) { co.m_ResumeAt = Time.time + ws.m_Seconds; return; }
                if (y is Coroutine c) { if (c.m_Done) continue; co.m_Child = c; return; }
                if (y is IEnumerator e && !(y is CustomYieldInstruction))
                {
                    if (!IsLive(co.m_Owner.m_GameObject)) return;
                    Coroutine child = StartCoroutine(co.m_Owner, e, null);
                    if (child.m_Done) continue;
                    co.m_Child = child;
                    co.m_AutoChild = true;
                    return;
                }
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.m_Child != null) return co.m_Child.m_Done;
            object w = co.m_Wait;
            // With no rendering step, a WaitForEndOfFrame resumes in the first end-of-frame pass
            // after the one it was yielded in, that is, after LateUpdate's coroutines. Unity
            // resumes it once the frame has been rendered.
            if (w is WaitForEndOfFrame) return endOfFrame && co.m_YieldTick < passTick;
            if (endOfFrame || co.m_YieldTick >= passTick) return false;
            switch (w)
            {
                case WaitForSeconds _: return co.m_YieldFrame < Time.s_FrameCount && Time.time + 1e-4f >= co.m_ResumeAt;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); Finish(co); return false; }
                default: return co.m_YieldFrame < Time.s_FrameCount;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            passTick++;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !IsLive(co.m_Owner.m_GameObject)) { StopCoroutine(co); continue; }
                if (Ready(co, endOfFrame) && !co.m_Done) Step(co);
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            coroutines.Remove(co);
            foreach (Coroutine p in coroutines.ToArray())
                if (p.m_Child == co && !p.m_Done && IsLive(p.m_Owner.m_GameObject)) Step(p);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            coroutines.Remove(co);
            if (co.m_AutoChild && co.m_Child != null) StopCoroutine(co.m_Child);
        }

        static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.m_Coroutines.ToArray()) StopCoroutine(c);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (FindMethod(owner.GetType(), method, 0) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add(new InvokeItem { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeItem i in invokes) if (i.owner == (object)owner && (method == null || i.method == method)) i.gone = true;
            invokes.RemoveAll(i => i.gone);
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Exists(i => !i.gone && i.owner == (object)owner && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (InvokeItem i in invokes.ToArray())
            {
                if (i.gone || i.at > Time.time + 1e-4f) continue;
                if (i.owner.m_Destroyed) { i.gone = true; continue; }
                if (i.repeat > 0) i.at += Math.Max(i.repeat, Time.Step / 2); else i.gone = true;
                Send(i.owner, i.method);
            }
            invokes.RemoveAll(i => i.gone);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            foreach (var e in destroyQueue) if (ReferenceEquals(e.Key, obj) && e.Value <= Time.time + t) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroyQueue.FindAll(e => e.Value <= Time.time + 1e-4f);
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(e => e.Value <= Time.time + 1e-4f);
                foreach (var e in due) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyTree(go); break;
                case Transform t: Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so: Send(so, "OnDisable"); Send(so, "OnDestroy"); so.m_Destroyed = true; break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) CollectTree(c.m_GameObject, all);
        }

        static void DestroyTree(GameObject go)
        {
            var all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
                        StopAll(mb);
                    }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
            if (go.m_Destroyed) return;
            Transform p = go.m_Transform.m_Parent;
            if (p != null) p.m_Children.Remove(go.m_Transform);
            else RemoveRoot(go);
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) { StopAll(mb); CancelInvoke(mb, null); }
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
                StopAll(mb);
                if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
                CancelInvoke(mb, null);
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // ---- finding ----
        internal static IEnumerable<SceneData> LoadedScenes()
        {
            foreach (SceneData s in scenes.ToArray()) yield return s;
            if (ddol != null) yield return ddol;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (SceneData s in LoadedScenes())
                foreach (Transform root in s.roots.ToArray())
                    foreach (Object o in Walk(root.m_GameObject, type, includeInactive))
                        yield return o;
        }

        static IEnumerable<Object> Walk(GameObject go, Type type, bool includeInactive)
        {
            if (go.m_Destroyed || (!includeInactive && !go.m_Active)) yield break;
            if (type.IsInstanceOfType(go)) yield return go;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                foreach (Object o in Walk(ch.m_GameObject, type, includeInactive)) yield return o;
        }

        // ---- the frame ----
        internal static void Frame(bool waitForRequests)
        {
            if (waitForRequests) WaitPending();
            Time.Advance();
            SceneManager.ProcessOps();
            try { BeforeUpdate?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            RunStarts();
            RunInvokes();
            // Unlike Unity's player loop, this frame has no FixedUpdate, physics or rendering
            // step. Apart from Start and invoked methods, Update and LateUpdate are the only
            // script messages sent per frame, and FixedUpdate and OnGUI are never sent.
            RunMessage("Update");
            RunCoroutines(false);
            RunMessage("LateUpdate");
            RunCoroutines(true);
            ProcessDestroys();
            SceneManager.ProcessOps();
            behaviours.RemoveAll(b => b.m_Destroyed);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_OnEnabled || !IsLive(mb.m_GameObject)) continue;
                    mb.m_Started = true;
                    any = true;
                    object r = Send(mb, "Start");
                    if (r is IEnumerator e && !mb.m_Destroyed && IsLive(mb.m_GameObject)) StartCoroutine(mb, e, null);
                }
                if (!any) return;
            }
        }

        static void RunMessage(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.m_Started && mb.m_OnEnabled && !mb.m_Destroyed && FindMethod(mb.GetType(), name, 0) != null)
                    Send(mb, name);
        }

        /// <summary>Destroys everything and clears all engine state (Engine.Quit).</summary>
        internal static void ResetAll()
        {
            foreach (SceneData s in new List<SceneData>(LoadedScenes()))
                foreach (Transform root in s.roots.ToArray()) DestroyNow(root.m_GameObject);
            scenes.Clear();
            active = ddol = null;
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            lock (pending) pending.Clear();
            building = 0;
            levelLoadTime = 0;
            SceneManager.ResetState();
            Application.ResetState();
            Resources.ResetCache();
            PlayerPrefs.Reset();
            Time.Reset();
            try { OnReset?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
