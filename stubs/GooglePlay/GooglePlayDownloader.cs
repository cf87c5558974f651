// Stand-in for Google's Unity expansion-file (OBB) downloader plug-in: finds the main OBB and asks the activity to fetch it.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    // <external storage>/Android/obb/<package>, or null while the storage is not mounted.
    public static string GetExpansionFilePath()
    {
        using (AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment"))
        {
            if (environment.CallStatic<string>("getExternalStorageState") != "mounted")
            {
                return null;
            }
            using (AndroidJavaObject dir = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            {
                return dir.Call<string>("getPath") + "/Android/obb/" + activity().Call<string>("getPackageName");
            }
        }
    }

    // <expansionFilePath>/main.<versionCode>.<package>.obb, or null when that file is not there.
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
        {
            return null;
        }
        AndroidJavaObject act = activity();
        string package = act.Call<string>("getPackageName");
        int versionCode = act.Call<AndroidJavaObject>("getPackageManager")
            .Call<AndroidJavaObject>("getPackageInfo", package, 0).Get<int>("versionCode");
        string path = expansionFilePath + "/main." + versionCode + "." + package + ".obb";
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB()
    {
        activity().Call("FetchOBB");
    }

    private static AndroidJavaObject activity()
    {
        using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            return player.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
}
