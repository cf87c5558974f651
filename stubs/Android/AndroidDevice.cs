// Stand-in for the Android device behind AndroidJavaObject: the game's activity, UnityPlayer, Environment and StatFs.
// It records every call to the activity, answers from the settings below, and never sends purchase answers by itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class AndroidDevice
{
    // Each call to the activity as "method(arg1,arg2)".
    public static readonly List<string> calls = new List<string>();
    public static string packageName = "com.example.game";
    public static int versionCode = 1;
    // GetObbDownLoadStatus answer: "0" failed, "1@cur@total" paused, "2" waiting, "3@cur@total" downloading, "4" done.
    public static string obbStatus = "2";

    private const string ACTIVITY = "activity";

    public static string externalStorage
    {
        get { return Path.Combine(Application.persistentDataPath, "sdcard"); }
    }

    internal static object call(AndroidJavaObject target, string method, object[] args)
    {
        switch (target.m_className + "." + method)
        {
            case "com.unity3d.player.UnityPlayer.currentActivity":
                return new AndroidJavaObject(ACTIVITY);
            case "com.unity3d.player.UnityPlayer.UnitySendMessage":
                // The Java side's answer: the named method on the named GameObject.
                GameObject.Find((string)args[0]).SendMessage((string)args[1], args[2]);
                return null;
            case "android.os.Environment.getExternalStorageState":
                return "mounted";
            case "android.os.Environment.getExternalStorageDirectory":
                return new AndroidJavaObject("java.io.File", externalStorage);
            case "java.io.File.getPath":
                return target.m_args[0];
            case "android.os.StatFs.getBlockSize":
                return 4096;
            case "android.os.StatFs.getAvailableBlocks":
                return (int)Math.Min(int.MaxValue, driveOf((string)target.m_args[0]).AvailableFreeSpace / 4096);
            case "android.content.pm.PackageManager.getPackageInfo":
                return new AndroidJavaObject("android.content.pm.PackageInfo");
            case "android.content.pm.PackageInfo.versionCode":
                return versionCode;
        }
        if (target.m_className != ACTIVITY)
        {
            throw new NotSupportedException(target.m_className + "." + method);
        }
        calls.Add(method + "(" + string.Join(",", args) + ")");
        switch (method)
        {
            case "getPackageName":
                return packageName;
            case "getPackageManager":
                return new AndroidJavaObject("android.content.pm.PackageManager");
            case "StartDownLoad":
                // No download manager here.
                return -1;
            case "GetObbDownLoadStatus":
                return obbStatus;
            default:
                return null;
        }
    }

    // The mounted disk that holds the path.
    private static DriveInfo driveOf(string path)
    {
        string full = Path.GetFullPath(path);
        return DriveInfo.GetDrives().Where(d => full.StartsWith(d.RootDirectory.FullName))
            .OrderByDescending(d => d.RootDirectory.FullName.Length).First();
    }
}
