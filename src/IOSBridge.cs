/*
 * Renames its GameObject to str_ObjName on _Awake and keeps itself as the static instance. That
 * instance is null before any _Awake and is replaced by each later one. initRemoteNotification has
 * an empty body.
 */
using UnityEngine;
using IxleVo;

/// <summary>
/// 与ios原生通信的类，所有接口必须为单例
/// </summary>
public class IOSBridge : IxleVoMonoBehaviour
{
    public const string str_ObjName = "NativeIOSUnityBridge";

    private static IOSBridge m_instace;

    public override void _Awake()
    {
        base._Awake();
        gameObject.name = str_ObjName;
        m_instace = this;
        initRemoteNotification();
    }
    
    /// <summary>
    /// IOSBridge单例引用
    /// </summary>
    /// <value>The instance.</value>
    public static IOSBridge instance
    {
        get
        {
            return m_instace;
        }
    }
    public void initRemoteNotification()
    {
    }
}
