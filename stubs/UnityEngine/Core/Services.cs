// Stand-in for Unity's Time, Debug, Application, Screen, SystemInfo, CrashReport and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;
        internal static float s_DeltaTime;
        internal static double s_Time, s_Unscaled, s_Real;   // summed in double, so long runs do not drift
        internal static int s_FrameCount;
        public static float time => (float)s_Time;
        public static float deltaTime => s_DeltaTime;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_FrameCount == 0 ? 0f : Step;
        public static float realtimeSinceStartup => (float)s_Real;
        public static float timeSinceLevelLoad => (float)s_Time - EngineLoop.levelLoadTime;
        /// <summary>
        /// smoothDeltaTime is the plain deltaTime here, unlike Unity, which smooths it over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime => s_DeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => (float)s_Time;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_FrameCount;
        /// <summary>
        /// Each frame adds a fixed 1/60 s: time grows by that step times timeScale, while
        /// unscaledTime and realtimeSinceStartup grow by the bare step. Unity instead measures how
        /// long each frame really took, and its realtimeSinceStartup follows the wall clock.
        /// </summary>
        internal static void Advance()
        {
            s_FrameCount++;
            s_DeltaTime = Step * timeScale;
            s_Time += s_DeltaTime;
            s_Unscaled += Step;
            s_Real += Step;
        }
        internal static void Reset() { s_Time = s_Unscaled = s_Real = 0; s_DeltaTime = 0; s_FrameCount = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        static readonly object gate = new object();
        public static bool isDebugBuild => true;

        internal static void Write(LogType type, string message, string stackTrace)
        {
            string tag = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : type == LogType.Exception ? "Exception" : "Error";
            lock (gate) Console.Error.WriteLine("[" + tag + "] " + (message ?? "").Replace("\r", "").Replace("\n", " | "));
            Application.RaiseLog(message, stackTrace ?? "", type);
        }
        static string Str(object o) => o == null ? "Null" : o.ToString();

        public static void Log(object message) => Write(LogType.Log, Str(message), "");
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Str(message), "");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception)
        {
            if (exception is System.Reflection.TargetInvocationException t && t.InnerException != null) exception = t.InnerException;
            string where = "";
            if (exception.StackTrace != null)
            {
                string first = exception.StackTrace.Split('\n')[0].Trim();
                where = " (" + first + ")";
            }
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + where, exception.StackTrace);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), ""); }
        /// <summary>
        /// The Draw methods draw nothing here, unlike Unity, which draws the line in the editor's
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceivedThreaded?.Invoke(condition, stackTrace, type); logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { lock (typeof(Debug)) Console.Error.WriteLine("[Error] log handler failed: " + e.Message); }
        }

        internal static void ResetState() { logMessageReceived = null; logMessageReceivedThreaded = null; isFocused = true; }

        internal static string DataFolder
        {
            get
            {
                string d = Environment.GetEnvironmentVariable("MIDAVEL_DATA");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Path.GetTempPath(), "MidaVel");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        public static string persistentDataPath => DataFolder;
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "MidaVelCache");
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string version => "1.0.0";
        public static string identifier => "com.example.midavel";
        public static string productName => "MidaVel";
        public static string companyName => "MidaVel";
        public static string unityVersion => "2019.4.0f1";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static bool isFocused { get; internal set; } = true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.Danish;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// OpenURL only prints the address to standard output, and Quit only logs a message, unlike
        /// Unity, where OpenURL opens the address and Quit shuts down the running player.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); Console.Out.Flush(); }
        public static void Quit() { Debug.Log("Application.Quit"); }
        public static void Quit(int exitCode) => Quit();
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    /// <summary>
    /// Screen reports a fixed 1080 by 1920 portrait display, and its setters change nothing else,
    /// unlike Unity, which reports the real display.
    /// </summary>
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420f;
        public static Resolution currentResolution => new Resolution { width = 1080, height = 1920, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Rect safeArea => new Rect(0, 0, 1080, 1920);
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// deviceUniqueIdentifier is a random GUID, made on first read and kept in a device-id file
        /// under the data folder, unlike Unity, which takes it from the device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string f = Path.Combine(Application.DataFolder, "device-id");
                if (File.Exists(f)) return File.ReadAllText(f).Trim();
                string id = Guid.NewGuid().ToString("N");
                File.WriteAllText(f, id);
                return id;
            }
        }
        public static string deviceModel => "Stand-in Phone";
        public static string deviceName => "Stand-in Phone";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => "Android OS 12 / API-31";
        public static int systemMemorySize => 4096;
        public static string processorType => "ARM64 FP ASIMD AES";
        public static int processorFrequency => 2000;
        public static int processorCount => 8;
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceVendor => "Stand-in";
        public static string graphicsDeviceName => "Stand-in GPU";
        public static int graphicsDeviceID => 0;
        public static bool supportsLocationService => false;
        public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
        public static float batteryLevel => -1f;
    }

    public sealed class CrashReport
    {
        public static CrashReport[] reports => new CrashReport[0];
        public static void RemoveAll() { }
        public readonly DateTime time;
        public readonly string text;
        public void Remove() { }
    }

    public static class PlayerPrefs
    {
        static JObject s_Data;
        static string FilePath => Path.Combine(Application.DataFolder, "prefs.json");
        static JObject Data
        {
            get
            {
                if (s_Data == null)
                    s_Data = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
                return s_Data;
            }
        }
        static void Write() => File.WriteAllText(FilePath, Data.ToString());
        internal static void Reset() { if (s_Data != null) Write(); s_Data = null; }

        /// <summary>
        /// Every Set and Delete rewrites the whole JSON file at once, unlike Unity, which keeps
        /// changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value; Write(); }
        public static void SetFloat(string key, float value) { Data[key] = new JValue((double)value); Write(); }
        public static void SetString(string key, string value) { Data[key] = value; Write(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out JToken t) && t.Type == JTokenType.Integer ? (int)t : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.TryGetValue(key, out JToken t) && t.Type == JTokenType.Float ? (float)t : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out JToken t) && t.Type == JTokenType.String ? (string)t : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { Data.Remove(key); Write(); }
        public static void DeleteAll() { Data.RemoveAll(); Write(); }
        public static void Save() => Write();
    }
}
