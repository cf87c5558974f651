using System;
using UnityEngine;
using IxleVo;

public class DebugUtil
{
    /// <summary>
    /// 测试域名
    /// </summary>
    public static readonly string debughost = "vpn.devhost.example";

    /// <summary>
    /// 获取测试服务器的，IP地址
    /// </summary>
    public static readonly string getidurl = "http://account.devhost.example/ip/show";

    /// <summary>
    /// 标记是否测试版的Key
    /// </summary>
    public static readonly string key = "DebugFlagKey";

    /// <summary>
    /// 打开debug窗口
    /// </summary>
    public static void openDebugWnd(Action<bool> result)
    {
        // Being in debug mode means only that the PlayerPrefs key is present, whatever its value.
        // Otherwise the server is asked: result(true) only when the body is exactly "ok",
        // result(false) on a load error or any other body.
        bool hasKey = PlayerPrefs.HasKey(key);
        if (hasKey)
        {
            result(true);
        }
        else
        {
            WWWLoader.Instance.load(getidurl,
                delegate(WWW www) {
                    result(www.text == "ok");
                },
                delegate(string error) {
                    result(false);
                }, 10f);
        }
    }

    /// <summary>
    /// Same presence test as openDebugWnd.
    /// </summary>
    public static bool isDebug()
    {
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// 关闭测试版标记
    /// </summary>
    public static void closeDebugVersion()
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// 打开测试版标记
    /// </summary>
    public static void openDebugVersion()
    {
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }
}
