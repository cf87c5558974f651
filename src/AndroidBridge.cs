/*
 * Receives string callbacks from the Android side and routes them into the game. On _Awake the
 * component renames its GameObject to str_ObjName, records itself as instance and passes the save
 * path to the activity's initUnityDataPath, ignoring any exception. SDK init, login, purchase and
 * Facebook login callbacks go to PlatformManager's current platform. Share, invite and page-like
 * results go to static delegates registered beforehand through the set methods. The Java class and
 * current activity handles are static fields, filled when the type is first used, and other
 * classes reach the activity through activityObj.
 */
using UnityEngine;
using IxleVo;
using System;

public class AndroidBridge : IxleVoMonoBehaviour
{
    //安卓线
    public const string str_Success = "1";
    public const string str_Faild = "0";
    public const string str_ObjName = "NativeAndUnityBridge";
    /// <summary>
    /// Set in _Awake; null until the first instance wakes, and a later instance replaces it.
    /// </summary>
    private static AndroidBridge m_instance;
    public static AndroidJavaClass unityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    /// <summary>
    /// Reads the static currentActivity field of UnityPlayer; it works because static field
    /// initialisers run in textual order, so unityActivityClass is already set.
    /// </summary>
    public static AndroidJavaObject activityObj = unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
    public static AndroidBridge instance
    {
        get
        {
            return m_instance;
        }
    }

    public override void _Awake()
    {
        base._Awake();
        gameObject.name = str_ObjName;
        m_instance = this;
        try
        {
            activityObj.Call("initUnityDataPath", FileUtils.getSaveFilePath());
        }
        catch (Exception e) { }
    }

    /// <summary>
    /// SDK初始化回调
    /// </summary>
    /// <param name="str"></param>
    public void sdk_init(string str)
    {
        PlatformManager.Instance.curPlatform.initCb(str);
    }
    /// <summary>
    /// 登录回调
    /// </summary>
    /// <param name="str"></param>
    public void login_callback(string str)
    {
        PlatformManager.Instance.curPlatform.login_cb(str);
    }
    /// <summary>
    /// 支付失败回调
    /// </summary>
    /// <param name="str"></param>
    public void purchase_faild(string str)
    {
        // The string argument is ignored; only the failure itself is reported.
        PlatformManager.Instance.curPlatform.charge_faild();
    }
    /// <summary>
    /// 支付回调
    /// </summary>
    /// <param name="str"></param>
    public void purchase(string str)
    {
        PlatformManager.Instance.curPlatform.charge_cb(str);
    }
    /// <summary>
    /// 补单回调
    /// </summary>
    /// <param name="str"></param>

    public void faild_orders(string str)
    {
        // Only the Google Play channel handles this; on any other channel the call is dropped, and
        // the cast relies on channelType matching the platform's class.
        if (PlatformManager.Instance.curPlatform.channelType == PlatformChannelType.Android_GooglePlay)
            (PlatformManager.Instance.curPlatform as PlatformAndroidGooglePlay).faild_orders(str);
    }
    /// <summary>
    /// facebook 登录回调
    /// </summary>
    /// <param name="param"></param>
    public void fb_login_callback(string param)
    {
        PlatformManager.Instance.curPlatform.fb_login_cb(param);
    }
    private static Action<string> m_shareCallBack = null;
    private static Action<string> m_inviteCallBack = null;
    private static Action<string> m_pagelikeCallBack = null;
    /// <summary>
    /// Each setter replaces the single stored delegate; passing null makes the matching fb_
    /// callback do nothing.
    /// </summary>
    public static void setShareCallBack(Action<string> cb)
    {
        m_shareCallBack = cb;
    }
    public static void setInviteCallBack(Action<string> cb)
    {
        m_inviteCallBack = cb;
    }
    public static void setPageLikeCallBack(Action<string> cb)
    {
        m_pagelikeCallBack = cb;
    }
    public void fb_share_callback(string param)
    {
        if (m_shareCallBack != null)
        {
            m_shareCallBack(param);
        }
    }
    public void fb_invit_callback(string param)
    {
        if (m_inviteCallBack != null)
        {
            m_inviteCallBack(param);
        }
    }
    public void fb_check_pagelike(string param)
    {
        if (m_pagelikeCallBack != null)
        {
            m_pagelikeCallBack(param);
        }
    }
} 
