// Stand-in for Unity's player services: Time, Input, Application, Screen, SystemInfo, Debug, PlayerPrefs,
// yield instructions, attributes and the analytics entry points. Settings a device would give are settable here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None, Escape, Menu, Space }

    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }

        /// <summary>The key is released in the next frame.</summary>
        public static void ReleaseKey(KeyCode key) { pending.Add(key); }

        internal static void BeginFrame() { released.UnionWith(pending); pending.Clear(); }
        internal static void EndFrame() { released.Clear(); }
        internal static void Clear() { pending.Clear(); released.Clear(); mousePosition = Vector3.zero; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { LinuxPlayer, OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        public static string persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "puzzle-data");
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string bundleIdentifier = "com.example.jigsawpuzzles";

        /// <summary>
        /// Unity's Quit ends the player, but this stub only logs and sets EngineHost.QuitRequested,
        /// so execution carries on.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }

        /// <summary>
        /// This only logs the URL; Unity would open it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static bool fullScreen;
        public static int width = 1024, height = 768;
        public static Resolution[] resolutions = { new Resolution { width = 1152, height = 720 }, new Resolution { width = 1920, height = 1080 } };

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
            Debug.Log("Screen: " + w + "x" + h + (full ? " fullscreen" : " windowed"));
        }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize = 4096;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string line = Convert.ToString(message);
            EngineHost.LogLines.Add(line);
            if (EngineHost.Echo) Console.WriteLine(line);
        }

        /// <summary>
        /// This is logged exactly like Log, whereas Unity marks warnings as such.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
    }

    /// <summary>Kept in a JSON file in persistentDataPath; Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Forget() { values = null; }

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.SceneManagement
{
    internal static class SceneManagementNamespace { }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData }

    public static class Analytics
    {
        /// <summary>
        /// This always answers Ok and only logs the event; Unity sends it on to its analytics
        /// service and can return the other results.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        public static void StartSDK(string appId) { Debug.Log("Analytics SDK started: " + appId); }
    }
}
