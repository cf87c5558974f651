/*
 * Drives the Android OBB expansion file download with the same one-step-per-call state machine as
 * the bundle downloader, but every step goes through the activity's native OBB calls. The bar runs
 * from the percent at download start up to 1, and success asks for a restart instead of going on.
 * The path helpers build the expected main OBB file path from the package name and versionCode,
 * which populateOBBData reads once from the current activity. CheckObbExist uses that path to tell
 * whether the file is already present.
 */
using System;
using System.IO;
using UnityEngine;

public class ObbDownloader
{

    private static AndroidJavaClass Environment = new AndroidJavaClass("android.os.Environment");
    private const string Environment_MEDIA_MOUNTED = "mounted";

    //当前状态
    private static ObbDownLoadState curState = ObbDownLoadState.EInit;

    //上次检查时间戳
    private static float lastCheckTimeStamp = 0f;

    //上次下载任务的起始点
    private static float lastProcess = 0f;

    //OBB包信息
    private static string obb_package;
    /// <summary>
    /// 0 means not loaded yet; populateOBBData fills it on first use.
    /// </summary>
    private static int obb_version = 0;

    public static bool CheckObbExist()
    {
        // Either helper returns null when storage is not mounted or the file is missing, and
        // File.Exists gives false for null.
        String obbpath = GetMainOBBPath(GetExpansionFilePath());
        return File.Exists(obbpath);
    }

    /// <summary>
    /// 资源更新器循环
    /// </summary>
    public static void DownLoadLoop()
    {
        // One step runs per call. Outcome cases set EIdle first so their handler runs once, and a
        // retry from the failure prompt goes back to EStart.
        switch (curState)
        {
            case ObbDownLoadState.EInit:
                checkNetState();
                break;

            case ObbDownLoadState.EStart:
                startDownLoad();
                break;

            case ObbDownLoadState.ERuning:
                checkDownLoad();
                break;

            case ObbDownLoadState.EComplete:
                curState = ObbDownLoadState.EIdle;
                procSuccess();
                break;

            case ObbDownLoadState.EFaild:
                curState = ObbDownLoadState.EIdle;
                procFaild();
                break;

            default:
                break;
        }
    }

    private static Action quitAction = () =>
    {
        Application.Quit();
    };
    /// <summary>
    /// 关闭游戏
    /// </summary>
    public static void showExitGame()
    {
        // Returns while an alert is open, so prompts do not stack.
        if (GameLauncher.Instance.isAlertShow())
            return;
        GameLauncher.Instance.showAlert(StringRes.getStr(6), StringRes.getStr(3), StringRes.getStr(14), quitAction, null);
    }

    private static void checkNetState()
    {
        curState = ObbDownLoadState.EStart;
    }

    private static void startDownLoad()
    {
        AndroidBridge.activityObj.Call<int>("StartDownLoadObb");
        curState = ObbDownLoadState.ERuning;
        lastCheckTimeStamp = 0; //重置检查时间
        GameLauncher.Instance.setLoadText(StringRes.getStr(8));
        // Read on every start, including retries, so the bar spans from the current percent to 1.
        lastProcess = GameLauncher.Instance.getLoadPercent();
    }

    //检查下载进度
    private static void checkDownLoad()
    {
        float newtime = Time.realtimeSinceStartup;
        // Polls the native status at most once a second; the start time reset to 0 makes the first
        // poll immediate.
        if ((newtime - lastCheckTimeStamp) > 1)
        {
            lastCheckTimeStamp = newtime;

            string result = AndroidBridge.activityObj.Call<String>("GetObbDownLoadStatus");
            // The status is opcode@current@total; sizes are shown only when all three fields are
            // present.
            string[] args = result.Split('@');
            string opcode = args[0];
            switch (opcode)
            {
                case "0": //下载失败
                    curState = ObbDownLoadState.EFaild;
                    setProcess(StringRes.getStr(9));
                    break;
                case "1": //下载暂停
                    if (args.Length == 3)
                    {
                        int curSize = int.Parse(args[1]);
                        int totalSize = int.Parse(args[2]);
                        setProcess(StringRes.getStr(10), curSize, totalSize);
                    }
                    else
                    {
                        setProcess(StringRes.getStr(10));
                    }
                    break;
                case "2": //等待下载
                    setProcess(StringRes.getStr(11));
                    break;
                case "3": //正在下载
                    if (args.Length == 3)
                    {
                        int curSize = int.Parse(args[1]);
                        int totalSize = int.Parse(args[2]);
                        setProcess(StringRes.getStr(12), curSize, totalSize);
                    }
                    break;
                case "4": //下载完成
                    curState = ObbDownLoadState.EComplete;
                    setProcess(StringRes.getStr(13));
                    // A finished download fills the bar fully, which is the top of the range that
                    // setProcess uses.
                    GameLauncher.Instance.setLoadPercent(1f);
                    break;
                default:
                    break;
            }
        }
    }

    //仅状态提示
    private static void setProcess(string tips)
    {
        GameLauncher.Instance.setLoadText(tips);
    }

    //显示下载进度和速度
    private static void setProcess(string tips, int curSize, int totalSize)
    {
        float curM = curSize/1024f;
        float totalM = totalSize/1024f;
        string sizetips = string.Format("{0:f2}M/{1:f2}M", curM , totalM );
        GameLauncher.Instance.setLoadText(tips + ":" + sizetips);
        // For example, lastProcess 0.2 and 50 of 100 give 0.2 + 0.5 × 0.8 = 0.6.
        GameLauncher.Instance.setLoadPercent(lastProcess + (float)curSize / totalSize * (1 - lastProcess));
    }

    private static void procSuccess()
    {
        AndroidBridge.activityObj.Call("ClearDownLoad");
        // Both buttons quit and then call RestartApp on the activity.
        Action ok = () =>
        {
            Application.Quit();
            AndroidBridge.activityObj.Call("RestartApp");
        };
        Action cancle = () =>
        {
            Application.Quit();
            AndroidBridge.activityObj.Call("RestartApp");
        };
        GameLauncher.Instance.showAlertOneBtn(StringRes.getStr(4), StringRes.getStr(15), StringRes.getStr(3), ok, cancle);
    }

    private static void procFaild()
    {
        AndroidBridge.activityObj.Call("ClearDownLoad");
        // OK goes back to EStart, so the next loop asks the native side to start the OBB download
        // again.
        Action ok = () =>
        {
            curState = ObbDownLoadState.EStart;
        };
        Action cancel = () =>
        {
            Application.Quit();
        };
        GameLauncher.Instance.showAlert(StringRes.getStr(5), StringRes.getStr(2), StringRes.getStr(3), ok, cancel);
    }


    public static string GetExpansionFilePath()
    {
        populateOBBData();
        // Returns null when external storage is not mounted; otherwise the result is
        // <storage>/Android/obb/<package>.
        if (Environment.CallStatic<string>("getExternalStorageState") != Environment_MEDIA_MOUNTED) return null;
        using (AndroidJavaObject obbDir = Environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
        {
            string ExpansionFilePath = obbDir.Call<string>("getPath");
            return string.Format("{0}/{1}/{2}", ExpansionFilePath, "Android/obb", obb_package);
        }
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        populateOBBData();
        if (expansionFilePath == null) return null;
        // For example, versionCode 12 and package pkg give <dir>/main.12.pkg.obb; null is returned
        // when no such file exists.
        string mainOBBPath = String.Format("{0}/main.{1}.{2}.obb", expansionFilePath, obb_version, obb_package);
        if (!File.Exists(mainOBBPath)) mainOBBPath = null;
        return mainOBBPath;
    }

    private static void populateOBBData()
    {
        // The values are cached after the first read, but a versionCode of 0 would be read again
        // on each call.
        if (obb_version != 0) return;
        using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject jo = up.GetStatic<AndroidJavaObject>("currentActivity");
            obb_package = jo.Call<string>("getPackageName");
            AndroidJavaObject pm = jo.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject pi = pm.Call<AndroidJavaObject>("getPackageInfo", obb_package, 0);
            obb_version = pi.Get<int>("versionCode");
        }
    }

}
