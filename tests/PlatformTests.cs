/*
 * Drives the platform layer through the test host. Each test sets a channel name, starts the
 * launcher and then feeds native answers with TestHost.Send, checking the launcher state, the
 * recorded AndroidDevice calls and the UI text. PlatformManager.Instance, GameLauncher.Instance
 * and AndroidDevice.calls are static and shared by every test, so the constructor's reset must run
 * first. The start helper stops once SDK init is reached, so each test goes on from the point
 * where the channels begin to differ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlatformTests
{
    /// <summary>
    /// xUnit builds a fresh instance for every test, so this reset runs before each one; the tests
    /// depend on that because they share static singletons and the static call log.
    /// </summary>
    public PlatformTests()
    {
        TestHost.Reset();
    }

    // Starts the launcher on the channel and runs it up to the SDK init.
    private static GameObject start(string platform)
    {
        // Set before the launcher starts, so the launcher comes up on this channel.
        TestHost.Setting("CONFIG_OF_PLATFORM_NAME", platform);
        GameObject root = TestHost.StartLauncher();
        // Waits for EWaitSdk or any later state, because a channel without a native SDK passes
        // through EWaitSdk without stopping (see SdkInitWaitsOnlyForANativeSdk).
        TestHost.RunUntil(() => TestHost.State >= LauncherState.EWaitSdk);
        return root;
    }

    [Fact]
    public void EachChannelNameGivesItsChannel()
    {
        PlatformManager pm = PlatformManager.Instance;
        // Mixed-case "GooglePlay" does not match the "googleplay" row below, so the fallback
        // PlatformBase with the FenvivexGame channel is expected.
        ConfigFileParser.Instance.parseWithFileContent("[SETTING]\nCONFIG_OF_PLATFORM_NAME=GooglePlay;\n");
        pm.initPlatform();
        Assert.Equal(typeof(PlatformBase), pm.curPlatform.GetType());
        Assert.Equal(PlatformChannelType.FenvivexGame, pm.curPlatform.channelType);
        var table = new (string, Type, PlatformChannelType)[]
        {
            ("googleplay", typeof(PlatformAndroidGooglePlay), PlatformChannelType.Android_GooglePlay),
            ("iOS", typeof(PlatformiOS), PlatformChannelType.IOS),
            ("longyuan_android", typeof(PlatformAndroidLy), PlatformChannelType.Android_Alvenix),
            ("longyuan_iOS", typeof(PlatformiOSLy), PlatformChannelType.IOS_Alvenix),
            ("longyuan_android_yyb", typeof(PlatformAndroidYYB), PlatformChannelType.Android_Alvenix_YYB),
            ("apus_android", typeof(PlatformAndroidAPUS), PlatformChannelType.Android_APUS),
            ("fb_web", typeof(PlatformWebFacebook), PlatformChannelType.Web_Facebook),
            ("Test", typeof(PlatformTest), PlatformChannelType.Test),
        };
        // Every row parses the config again and calls initPlatform on the same manager, so this
        // also checks that a later init replaces curPlatform.
        foreach (var (name, type, channel) in table)
        {
            ConfigFileParser.Instance.parseWithFileContent("[SETTING]\nCONFIG_OF_PLATFORM_NAME=" + name + ";\n");
            pm.initPlatform();
            Assert.Equal(type, pm.curPlatform.GetType());
            Assert.Equal(channel, pm.curPlatform.channelType);
        }
    }

    [Theory]
    [InlineData("apus_android", false)]
    [InlineData("longyuan_android", true)]
    public void SdkInitWaitsOnlyForANativeSdk(string platform, bool native)
    {
        // Both channels ask the native side for init and initFB, but only the native channel then
        // stays in EWaitSdk.
        start(platform);
        Assert.Contains("init(NativeAndUnityBridge)", AndroidDevice.calls);
        Assert.Contains("initFB(NativeAndUnityBridge)", AndroidDevice.calls);
        Assert.Equal(native ? LauncherState.EWaitSdk : LauncherState.EObbFatch, TestHost.State);
        if (native)
        {
            // Frames pass first to show the wait does not end by itself; a "0" answer keeps it
            // waiting and only "1" moves on to EObbFatch.
            TestHost.RunFrames(3);
            TestHost.Send("sdk_init", "0");
            Assert.Equal(LauncherState.EWaitSdk, TestHost.State);
            TestHost.Send("sdk_init", "1");
            Assert.Equal(LauncherState.EObbFatch, TestHost.State);
        }
    }

    [Fact]
    public void LoginGivesOkWithAnAccountAndFailOnZero()
    {
        int ok = 0, fail = 0;
        // The default channel's account is the device id.
        PlatformManager.Instance.login(() => ok++, () => fail++);
        // On the default channel one ok callback and the device-id account are expected straight
        // away, with no native round trip.
        Assert.Equal((1, SystemInfo.deviceUniqueIdentifier), (ok, PlatformManager.Instance.getAccount()));
        PlatformManager.Instance.logout();
        Assert.Equal("", PlatformManager.Instance.getAccount());
        // On the native channel login is forwarded as login(NativeAndUnityBridge), and no callback
        // fires until login_callback arrives.
        start("longyuan_android");
        PlatformManager.Instance.login(() => ok++, () => fail++);
        Assert.Contains("login(NativeAndUnityBridge)", AndroidDevice.calls);
        TestHost.Send("login_callback", "u42");
        Assert.Equal((2, 0), (ok, fail));
        Assert.Equal("u42", PlatformManager.Instance.getAccount());
        PlatformManager.Instance.login(() => ok++, () => fail++);
        // An account of "0" counts as a failure: fail rises to 1 and ok stays at 2.
        TestHost.Send("login_callback", "0");
        Assert.Equal((2, 1), (ok, fail));
    }

    [Fact]
    public void PurchaseAnswersReachTheGameAndFaildOrdersOnlyOnGooglePlay()
    {
        start("googleplay");
        PlatformBase gp = PlatformManager.Instance.curPlatform;
        List<string> got = new List<string>();
        // Each answer is recorded as flag:order so the order and the success values of the
        // callbacks can be compared at once.
        gp.setChargeCallBack((ok, order) => got.Add(ok + ":" + order));
        TestHost.Send("purchase", "p");
        // The ids in faild_orders are split on "|", so "a|b" gives two successful charges, a and
        // then b.
        TestHost.Send("faild_orders", "a|b");
        // A purchase_faild answer is expected to report failure with an empty order rather than
        // the "x" it was sent.
        TestHost.Send("purchase_faild", "x");
        // Changing channelType on the live platform shows that replaying faild_orders depends on
        // the channel: under Android_Alvenix, "c" adds nothing.
        gp.channelType = PlatformChannelType.Android_Alvenix;
        TestHost.Send("faild_orders", "c");
        Assert.Equal(new[] { "True:p", "True:a", "True:b", "False:" }, got);
    }

    [Fact]
    public void AnAlvenixChannelShowsTheCnTips()
    {
        GameObject root = start("longyuan_android");
        Assert.True(root.transform.Find("par/parBg/CNTips").gameObject.activeInHierarchy);
        Assert.Equal("Play in moderation and take breaks", TestHost.Text(root, "par/parBg/CNTips"));
    }

    [Fact]
    public void GooglePlayWaitsForTheObbThenChecksTheVersion()
    {
        start("googleplay");
        // After SDK init this channel asks the device for FetchOBB() and waits in EObbCheck until
        // the expansion file exists.
        TestHost.Send("sdk_init", "1");
        TestHost.RunFrames(5);
        Assert.Equal(LauncherState.EObbCheck, TestHost.State);
        Assert.Contains("FetchOBB()", AndroidDevice.calls);
        // Android's expansion-file layout under external storage:
        // obb/<package>/main.<version>.<package>.obb.
        string dir = AndroidDevice.externalStorage + "/Android/obb/com.example.game/";
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "main.1.com.example.game.obb", "obb");
        // Once the file exists, the check must pass and reach ECheckVersion within five seconds.
        TestHost.RunUntil(() => TestHost.State >= LauncherState.ECheckVersion, 5);
    }

    [Fact]
    public void ObbDownloadRetriesAfterAFailureAndRestartsWhenDone()
    {
        GameObject root = TestHost.StartLauncher();
        TestHost.RunFrames(1);
        // Nothing in the code sets EDownLoadObb.
        typeof(GameLauncher).GetField("m_curState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GameLauncher.Instance, LauncherState.EDownLoadObb);
        // Status "0" is read as a failed download and must bring up the retry alert.
        AndroidDevice.obbStatus = "0";
        TestHost.RunUntil(() => TestHost.AlertShown(root), 5);
        Assert.Equal("Download failed. Please check your network and try again.", TestHost.Text(root, "Alert/Label"));
        Assert.Equal("Retry", TestHost.Text(root, "Alert/okBtn/Label"));
        // Progress uses "@"-separated fields; both numbers are divided by 1024 and shown with two
        // decimals, so 512 gives 0.50M and 1024 gives 1.00M.
        AndroidDevice.obbStatus = "3@512@1024";
        TestHost.Click(root, "Alert/okBtn");
        TestHost.RunUntil(() => TestHost.Text(root, "par/parBg/LoadingTextLable") == "Downloading:0.50M/1.00M", 5);
        // Status "4" means finished, which brings up the restart alert.
        AndroidDevice.obbStatus = "4";
        TestHost.RunUntil(() => TestHost.AlertShown(root), 5);
        Assert.Equal("Download complete. The game will now restart.", TestHost.Text(root, "Alert/Label"));
        TestHost.Click(root, "Alert/okBtn");
        string[] jobs = { "StartDownLoadObb()", "ClearDownLoad()", "RestartApp()" };
        // Filtering the log to these three calls checks their order: a start and a clear for the
        // failed try, a start and a clear for the retry, then the restart.
        Assert.Equal(new[] { jobs[0], jobs[1], jobs[0], jobs[1], jobs[2] }, AndroidDevice.calls.Where(jobs.Contains));
    }
}
