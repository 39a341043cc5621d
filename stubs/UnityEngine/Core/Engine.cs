// Stand-in for the Unity player itself: start-up, frames, pause and quit, driven by the host and the tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        static bool s_Started;
        static List<Assembly> s_GameAssemblies;
        static readonly Stopwatch s_Clock = new Stopwatch();
        static double s_NextFrameAt;

        /// <summary>true: frames paced to real time (host). false: frames as fast as possible, waiting for web requests in flight.</summary>
        public static bool RealTime { get; set; }

        /// <summary>Finds the game's assemblies, runs [RuntimeInitializeOnLoadMethod]s and loads the first scene (single).</summary>
        public static void Start(string firstScene = "Preload")
        {
            if (s_Started) throw new InvalidOperationException("Engine already started: call Engine.Quit() first.");
            s_Started = true;
            DataLoader.GameAssemblies = GameAssemblies();
            DataLoader.ResetTypes();
            s_Clock.Restart();
            s_NextFrameAt = 0;
            Application.isFocused = true;
            SceneData first = SceneManager.CreateFirst(firstScene);
            RunInitializers(RuntimeInitializeLoadType.SubsystemRegistration);
            RunInitializers(RuntimeInitializeLoadType.AfterAssembliesLoaded);
            RunInitializers(RuntimeInitializeLoadType.BeforeSplashScreen);
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            if (File.Exists(Path.Combine(SceneManager.ScenesFolder, firstScene + ".json")))
                SceneManager.LoadNow(firstScene, LoadSceneMode.Single, first);
            else
                Debug.LogError("Scene '" + firstScene + "' couldn't be loaded: no file " + Path.Combine(SceneManager.ScenesFolder, firstScene + ".json"));
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>One frame: 1/60 s of game time.</summary>
        public static void Frame()
        {
            if (RealTime)
            {
                if (!s_Clock.IsRunning) s_Clock.Start();
                double wait = s_NextFrameAt - s_Clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                s_NextFrameAt = Math.Max(s_NextFrameAt, s_Clock.Elapsed.TotalSeconds - 0.25) + Time.Step;
            }
            EngineLoop.Frame(!RealTime);
        }

        /// <summary>Frames for that much game time.</summary>
        public static void Run(float seconds)
        {
            // Every frame here advances game time by the same fixed Time.Step, unlike Unity, where
            // frame time follows real frame length. So a duration becomes a rounded frame count
            // rather than a span of measured time.
            int frames = (int)Math.Round(seconds / Time.Step);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); false if maxSeconds of game time pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Round(maxSeconds / Time.Step);
            for (int i = 0; i <= frames; i++)
            {
                if (condition()) return true;
                if (i < frames) Frame();
            }
            return false;
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationFocus and OnApplicationPause, as on Android.</summary>
        public static void Pause(bool paused)
        {
            Application.isFocused = !paused;
            if (paused) { EngineLoop.SendToAll("OnApplicationFocus", false); EngineLoop.SendToAll("OnApplicationPause", true); }
            else { EngineLoop.SendToAll("OnApplicationPause", false); EngineLoop.SendToAll("OnApplicationFocus", true); }
        }

        /// <summary>OnApplicationQuit, destroy everything, flush PlayerPrefs, reset the engine's state.</summary>
        public static void Quit()
        {
            EngineLoop.SendToAll("OnApplicationQuit");
            EngineLoop.ResetAll();
            s_Started = false;
        }

        static List<Assembly> GameAssemblies()
        {
            if (s_GameAssemblies != null) return s_GameAssemblies;
            var list = new List<Assembly>();
            var files = new List<string>(Directory.GetFiles(AppContext.BaseDirectory, "*.dll"));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    if (name.Name == "UnityEngine") continue;
                    Assembly a = Assembly.Load(name);
                    if (DataLoader.References(a)) list.Add(a);
                }
                catch (Exception) { }
            }
            return s_GameAssemblies = list;
        }

        static void RunInitializers(RuntimeInitializeLoadType when)
        {
            var methods = new List<MethodInfo>();
            foreach (Assembly a in DataLoader.GameAssemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null) continue;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && attr.loadType == when && m.GetParameters().Length == 0) methods.Add(m);
                    }
                }
            }
            // Unity promises no order among RuntimeInitializeOnLoadMethod methods of one load
            // type. This stub always runs them sorted ordinally by assembly name, then type full
            // name, then method name, so every run uses the same order.
            methods.Sort((x, y) => string.CompareOrdinal(x.DeclaringType.Assembly.GetName().Name + "|" + x.DeclaringType.FullName + "|" + x.Name,
                                                         y.DeclaringType.Assembly.GetName().Name + "|" + y.DeclaringType.FullName + "|" + y.Name));
            foreach (MethodInfo m in methods)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
