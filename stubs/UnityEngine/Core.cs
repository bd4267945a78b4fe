// Stand-in for the Unity engine's static services: Time, Debug, Application, PlayerPrefs,
// Screen, Input, SystemInfo, Physics, Gizmos, the inspector attributes and the engine enums.
// Time moves by a fixed step per Runtime.Frame(); PlayerPrefs keep a JSON file in
// Application.persistentDataPath; there is no screen, touch or physics world.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float step = 0.02f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return step; } }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        /// <summary>
        /// Each call moves the clock by the fixed step, scaled by timeScale for time and deltaTime
        /// and unscaled for realtimeSinceStartup, whereas Unity measures real frame and wall-clock
        /// time.
        /// </summary>
        internal static void Advance()
        {
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        // As in the engine, an exception in a script callback is logged and the frame goes on.
        public static void LogException(Exception e) { Console.WriteLine(e); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer in this stub, unlike Unity, which reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability
        {
            get
            {
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// A fixed string here, not the version set in the project's player settings as in Unity.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "stand-in"; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WarGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Only logs the URL, whereas Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                // Unreadable storage reads as empty, as the engine's does.
                if (loadedFrom != FilePath) { values = null; loadedFrom = FilePath; }
                if (values == null)
                    try { values = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)); } catch (Exception) { }
                return values ?? (values = new Dictionary<string, object>());
            }
        }

        /// <summary>
        /// Every set rewrites the whole JSON file at once, whereas Unity keeps changes in memory
        /// until PlayerPrefs.Save or quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; File.WriteAllText(FilePath, JsonConvert.SerializeObject(values)); }
        static T Get<T>(string key, T defaultValue)
        {
            object v;
            if (!Values.TryGetValue(key, out v)) return defaultValue;
            try { return (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture); } catch (Exception) { return defaultValue; }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void DeleteAll() { Values.Clear(); File.Delete(FilePath); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, unlike Unity, which reports the current screen or window
        /// size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // No touch screen, mouse or keyboard: nothing is ever pressed.
    public static class Input
    {
        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index)); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; set; }
        public Vector3 point { get; set; }
    }

    // No 3D colliders are simulated, so a ray hits nothing.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = default(RaycastHit); return false; }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                // An unknown name is given the next free bit here, so the first such name gives 2,
                // whereas Unity ignores names not defined in the project's layer settings.
                if (!names.Contains(n)) names.Add(n);
                mask |= 1 << names.IndexOf(n);
            }
            return mask;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing in this stub.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
