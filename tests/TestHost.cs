using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// Plays Unity's part for the tests: each test starts as a fresh install would, on the shipped settings
// pointed at the servers' stand-in on a test port, with the sample CDN copied to a folder the test may change.
public static class TestHost
{
    public const int Port = 18765;
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Environment.ProcessId);
    public static readonly string Cdn = Path.Combine(Root, "cdn");
    private static WebApplication m_server;

    // Static state of the project's classes, as a new process would have it.
    private static readonly Type[] m_statics =
    {
        typeof(GameLauncher), typeof(ConfigFileParser), typeof(PlatformManager), typeof(AppsFlyerUtils), typeof(BindAccountInfo),
        typeof(BundleDownloader), typeof(ObbDownloader), typeof(HostUtilInternal), typeof(IxleVo.VersionManager), typeof(WWWLoader),
        typeof(AndroidBridge), typeof(AppConfig),
    };

    public static string Save
    {
        get { return Path.Combine(Root, "persistent", "Data") + "/"; }
    }

    public static void Reset()
    {
        Application.Quit();
        Application.RunFrame();
        Application.persistentDataPath = Path.Combine(Root, "persistent");
        Application.streamingAssetsPath = Path.Combine(Root, "StreamingAssets");
        Application.systemLanguage = SystemLanguage.English;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        foreach (string dir in new[] { Application.persistentDataPath, Application.streamingAssetsPath, Cdn })
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), Application.streamingAssetsPath);
        string repo = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(repo, "stubs")))
        {
            repo = Path.GetDirectoryName(repo.TrimEnd('/'));
        }
        copy(Path.Combine(repo, "stubs", "Server", "cdn"), Cdn);
        PlayerPrefs.DeleteAll();
        AndroidDevice.calls.Clear();
        AndroidDevice.obbStatus = "2";
        foreach (Type type in m_statics)
        {
            // Java objects and delegates are kept as they are; tables start empty, the rest at their defaults.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsInitOnly && !f.IsLiteral && !typeof(AndroidJavaObject).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)))
            {
                Type t = field.FieldType;
                field.SetValue(null, t == typeof(string) ? string.Empty : t.IsValueType || t.Name.StartsWith("Dictionary") ? Activator.CreateInstance(t) : null);
            }
        }
        LoggerHelper.Init();
        // A fresh server each test: its accounts are kept in memory.
        if (m_server != null)
        {
            m_server.StopAsync().Wait();
        }
        m_server = StandInServer.Build(Cdn, "http://127.0.0.1:" + Port);
        m_server.StartAsync().Wait();
    }

    private static void copy(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (file.EndsWith(".ini"))
            {
                File.WriteAllText(target, File.ReadAllText(file).Replace(":8765", ":" + Port));
            }
            else
            {
                File.Copy(file, target);
            }
        }
    }

    // Writes a file, making its folder.
    public static string Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    // Sets a key of the copied settings.
    public static void Setting(string key, string value, string file = "config.ini")
    {
        string path = Path.Combine(Application.streamingAssetsPath, file);
        File.WriteAllText(path, Regex.Replace(File.ReadAllText(path), key + "=[^;]*;", key + "=" + value + ";"));
    }

    // The loading scene and the launcher, as Unity starts them.
    public static GameObject StartLauncher()
    {
        GameObject root = Scene.Build();
        new GameObject("Launcher").AddComponent<GameLauncher>();
        return root;
    }

    public static void RunUntil(Func<bool> done, double seconds = 20)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out in " + State);
            Application.RunFrame();
            Thread.Sleep(2);
        }
    }

    public static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Application.RunFrame();
            Thread.Sleep(2);
        }
    }

    public static LauncherState State
    {
        get
        {
            return GameLauncher.Instance == null ? LauncherState.WaitInit
                : (LauncherState)typeof(GameLauncher).GetField("m_curState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameLauncher.Instance);
        }
    }

    public static string Text(GameObject root, string path)
    {
        return root.transform.Find(path).GetComponent<UILabel>().text;
    }

    public static bool AlertShown(GameObject root)
    {
        return root.transform.Find("Alert").gameObject.activeSelf;
    }

    // The Java side's answer to the bridge.
    public static void Send(string method, string arg)
    {
        new AndroidJavaClass("com.unity3d.player.UnityPlayer").CallStatic("UnitySendMessage", "NativeAndUnityBridge", method, arg);
    }

    // A click on a loading-screen button, as NGUI sends it.
    public static void Click(GameObject root, string path)
    {
        root.transform.Find(path).gameObject.SendMessage("OnClick");
    }
}
