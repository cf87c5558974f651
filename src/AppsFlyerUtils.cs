/*
 * Reports startup and resource-download milestones through the Android activity's appsflyer_log
 * method. Most milestones go through log_once, which sends each event name at most once while its
 * PlayerPrefs entry exists. That PlayerPrefs flag, stored under the event name itself, persists
 * across runs, and key_dict skips repeat checks within a run. log_repeate sends without either
 * check.
 */
using System.Collections.Generic;
using UnityEngine;
using IxleVo;

public sealed class AppsFlyerUtils
{
    private static readonly string FIRST_LAUNCH_KEY = "app_first_launch";                                   //第一次启动
    private static readonly string DOWNLOAD_RES_KEY = "app_download_res";                                   //开始下载资源
    private static readonly string DOWNLOAD_RES_COMPLETE_KEY = "app_download_res_complete";                 //资源下载完成
    private static readonly string UNZIP_RES_START_KEY = "app_unzip_res_start";                             //开始解压资源
    private static readonly string UNZIP_RES_COMPLETE_KEY = "app_unzip_res_complete";                       //资源解压完成
    private static readonly string GAME_START_KEY = "app_game_start";                                       //开始进入游戏
    
    /// <summary>
    /// 本次运行中已处理过的KEY
    /// </summary>
    private static Dictionary<string, bool> key_dict = new Dictionary<string, bool>();


    /// <summary>
    /// 这是一个广告接口。需要在安卓程序中实现log这个方法，然后调用Anroid sdk里面的方法上传log
    /// </summary>
    /// <param name="logevent"></param>
    public static void log(string logevent)
    {
        AndroidBridge.activityObj.Call("appsflyer_log", logevent);
    }



    /// <summary>
    /// 第一次开始游戏
    /// </summary>
    public static void log_first_launch()
    {
        log_once(FIRST_LAUNCH_KEY);
    }
    
    /// <summary>
    /// 开始下载资源包,只有在明确下载bundle的时候才调用
    /// </summary>
    public static void log_download_bundle()
    {
        log_once(DOWNLOAD_RES_KEY);
    }

    public static void log_download_complete()
    {
        log_once(DOWNLOAD_RES_COMPLETE_KEY);
    }
    
    /// <summary>
    /// 开始解压资源包
    /// </summary>
    public static void log_unzip_bundle_start()
    {
        log_once(UNZIP_RES_START_KEY);
    }

    /// <summary>
    /// bundle解压完成
    /// </summary>
    public static void log_unzip_bundle_end()
    {
        log_once(UNZIP_RES_COMPLETE_KEY);
    }





    /// <summary>
    /// 开始进入游戏
    /// </summary>
    public static void log_game_start()
    {
        log_once(GAME_START_KEY);
    }

    public static void log_once(string eventName)
    {
        // Example: the first ever log_game_start logs, stores app_game_start = "1" and notes it in
        // key_dict; a second call in that run returns at once; on the next launch the PlayerPrefs
        // check skips the log and only key_dict is filled.
        if (!key_dict.ContainsKey(eventName))
        {
            if (!PlayerPrefs.HasKey(eventName))
            {
                log(eventName);
                // The flag is written only after log returns, so if the native call throws,
                // nothing is marked and a later call tries again.
                PlayerPrefs.SetString(eventName, "1"); //标记该事件已记录
                PlayerPrefs.Save();
            }
            key_dict.Add(eventName, true);
        }
    }

    public static void log_repeate(string eventName)
    {
        log(eventName);
    }
}
