// Stand-in for the Bugly crash-report plug-in: keeps the app id and log callback and writes reports to the log.
using System;
using UnityEngine;

public static class BuglyAgent
{
    public delegate void LogCallbackDelegate(string condition, string stackTrace, LogType type);

    private static string s_appId;
    private static LogCallbackDelegate s_logCallback;
    private static bool s_exceptionHandler;

    public static void InitWithAppId(string appId)
    {
        s_appId = appId;
        Debug.Log("[Bugly] init with app id " + appId);
    }

    // Unhandled exceptions go to the log callback as LogType.Exception, as Unity would log them;
    // without a callback they are reported directly.
    public static void EnableExceptionHandler()
    {
        if (s_exceptionHandler)
        {
            return;
        }
        s_exceptionHandler = true;
        AppDomain.CurrentDomain.UnhandledException += onUnhandledException;
    }

    public static void RegisterLogCallback(LogCallbackDelegate handler)
    {
        s_logCallback = handler;
    }

    public static void ReportException(string name, string message, string stackTrace)
    {
        Debug.Log("[Bugly] report (app " + s_appId + ") " + name + ": " + message + "\n" + stackTrace);
    }

    private static void onUnhandledException(object sender, UnhandledExceptionEventArgs args)
    {
        Exception e = args.ExceptionObject as Exception;
        string message = e != null ? e.GetType().Name + ": " + e.Message : Convert.ToString(args.ExceptionObject);
        string stackTrace = e != null ? e.StackTrace : string.Empty;
        if (s_logCallback != null)
        {
            s_logCallback(message, stackTrace, LogType.Exception);
        }
        else
        {
            ReportException("UnhandledException", message, stackTrace);
        }
    }
}
