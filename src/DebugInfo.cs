using System;
using UnityEngine;

/// <summary>
/// 为方便代码编辑器编辑时生成引用而使用，其中封装的功能与LoggerHelper相同。
/// <br>在正式运行程序时请勿使用该类，请使用功能更强大的LoggerHelper类。</br>
/// </summary>
[Obsolete("只在editor模式下使用，正式运行环境请使用LoggerHelper!!", true)]
public sealed class DebugInfo
{
    /// <summary>
    /// The class and methods are Obsolete with error set, so any code that references them fails to
    /// compile. isDebug is private, never changed here, and always true.
    /// </summary>
    private static bool isDebug = true;

    /// <summary>
    /// 打印输出Debug信息。使用全局开关控制，输出到Debug消息窗口。
    /// </summary>
    /// <param name="message">输出字符串</param>
    [Obsolete("请使用LoggerHelper.Debug!!", true)]
    public static void log(object message)
    {
        if (isDebug)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// 打印输出错误信息。使用全局开关控制，将输出至错误消息窗口。
    /// </summary>
    /// <param name="message">输出字符串</param>
    [Obsolete("请使用LoggerHelper.Error!!", true)]
    public static void logError(object message)
    {
        if (isDebug)
        {
            Debug.LogError(message);
        }
    }

    /// <summary>
    /// 打印输出异常信息。使用全局开关控制，将输出至错误消息窗口。
    /// 请在catch语句段内使用。
    /// </summary>
    /// <param name="exception">异常对象（try catch 中的 catch 参数</param>
    [Obsolete("请使用LoggerHelper.Except!!", true)]
    public static void logException(System.Exception exception)
    {
        if (isDebug)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// 打印输出警告信息。使用全局开关控制，将输出至错误消息窗口。
    /// </summary>
    /// <param name="message">输出字符串</param>
    [Obsolete("请使用LoggerHelper.Warning!!", true)]
    public static void logWarning(object message)
    {
        if (isDebug)
        {
            Debug.LogWarning(message);
        }
    }
}
