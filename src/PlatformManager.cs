/*
 * Keeps one lazily created manager that picks a platform object and forwards SDK calls to it. The
 * constructor starts with a plain PlatformBase, and initPlatform may swap it for a subclass chosen
 * by a config setting. initSdk, login, logout and getAccount all act on whichever object is
 * current, so initPlatform must run first for them to reach the chosen platform.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlatformManager
{
    private static PlatformManager instance;
    public PlatformBase curPlatform;

    public static PlatformManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlatformManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Private, so Instance is the only way to get a manager.
    /// </summary>
    private PlatformManager()
    {
        curPlatform = new PlatformBase();
        curPlatform.channelType = PlatformChannelType.FenvivexGame;
    }

    public void initPlatform()
    {
        string platformName = ConfigFileParser.Instance.getValue("SETTING", "CONFIG_OF_PLATFORM_NAME");
        switch (platformName)
        {
            case "googleplay":
                curPlatform = new PlatformAndroidGooglePlay();
                break;
            case "iOS":
                curPlatform = new PlatformiOS();
                break;
            case "longyuan_android":
                curPlatform = new PlatformAndroidLy();
                break;
            case "longyuan_iOS":
                curPlatform = new PlatformiOSLy();
                break;
            case "longyuan_android_yyb":
                curPlatform = new PlatformAndroidYYB();
                break;
            case "apus_android":
                curPlatform = new PlatformAndroidAPUS();
                break;
            case "fb_web":
                curPlatform = new PlatformWebFacebook();
                break;
            case "Test":
                curPlatform = new PlatformTest();
                break;
            // An unknown or missing name keeps the current platform, which is the default
            // PlatformBase if nothing replaced it.
            default:
                break;
        }
    }

    public void initSdk(System.Action ActComplete)
    {
        // When ActComplete runs depends on the current platform's init.
        curPlatform.init(ActComplete);
    }

    public void login(System.Action ActLogin, System.Action LoginFaild)
    {
        curPlatform.login(ActLogin, LoginFaild);
    }

    public void logout()
    {
        curPlatform.logout();
    }

    public string getAccount()
    {
        return curPlatform.Account;
    }
}
