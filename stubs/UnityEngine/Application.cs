// Stand-in for the Unity engine's player services: Application, Time, Input, Screen, SystemInfo, PlayerPrefs, Debug and the enums the project names.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

    public enum SystemLanguage { Arabic = 1, Chinese = 6, English = 10, French = 14, German = 15, Unknown = 42, ChineseSimplified = 40, ChineseTraditional = 41 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        internal static bool m_quit;

        // The host or a test may set these, as a device would report them.
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistentData");
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground;

        /// <summary>
        /// This stub only logs the URL, while Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        public static void Quit()
        {
            // This only sets a flag that ends RunFrame, while in Unity Quit ends the player
            // itself.
            m_quit = true;
        }

        // Not in Unity: the host's frame. False once Application.Quit has ended the player.
        public static bool RunFrame()
        {
            return Engine.runFrame();
        }

        // Not in Unity: frames at about 60 a second until Application.Quit.
        public static void Run()
        {
            while (RunFrame())
            {
                Thread.Sleep(16);
            }
        }
    }

    public static class Time
    {
        private static readonly Stopwatch m_clock = Stopwatch.StartNew();
        private static float m_lastFrame = -1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)m_clock.Elapsed.TotalSeconds; }
        }

        // Real time between frames, capped like Unity's maximum delta time.
        internal static void nextFrame()
        {
            float now = realtimeSinceStartup;
            deltaTime = m_lastFrame < 0f ? 0.02f : Math.Min(now - m_lastFrame, 1f / 3f);
            m_lastFrame = now;
            time += deltaTime;
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> m_pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> m_down = new HashSet<KeyCode>();

        // Not in Unity: the host presses a key; GetKeyDown sees it during the next frame.
        public static void PressKey(KeyCode key)
        {
            m_pressed.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return m_down.Contains(key);
        }

        internal static void nextFrame()
        {
            m_down.Clear();
            m_down.UnionWith(m_pressed);
            m_pressed.Clear();
        }
    }

    public static class Screen
    {
        public static int width = 1136;
        public static int height = 640;
        public static float dpi = 320f;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed values here, while Unity reports the device's memory and identifier.
        /// </summary>
        public static int systemMemorySize = 2048;
        public static string deviceUniqueIdentifier = "device-" + Environment.MachineName;
    }

    // Kept in PlayerPrefs.json under persistentDataPath; Save writes it.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> m_values;
        private static string m_file;

        private static Dictionary<string, string> values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file != m_file)
                {
                    m_file = file;
                    m_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return m_values;
            }
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            // Ints are stored as text, so GetInt reads a numeric SetString value. Unity keeps the
            // two types apart and would return the default.
            return int.TryParse(GetString(key), out value) ? value : defaultValue;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(values));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
