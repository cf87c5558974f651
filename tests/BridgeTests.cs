/*
 * Tests WWWLoader downloads and posts, AppsFlyerUtils event logging, the DebugUtil debug switch,
 * and the Android and iOS bridge components. The network tests run against the TestHost server,
 * and also against a raw TcpListener that accepts a connection but never replies, which forces a
 * timeout. Native calls are checked through the AndroidDevice.calls record, and static state such
 * as HttpClient.DefaultProxy is restored in finally blocks. The callbacks only run when frames are
 * pumped, which is why the tests step with RunUntil and RunFrames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class BridgeTests
{
    public BridgeTests()
    {
        TestHost.Reset();
    }

    [Fact]
    public void WWWLoaderLoadsPostsReportsErrorsAndTimesOut()
    {
        WWWLoader loader = new GameObject("w").AddComponent<WWWLoader>();
        // Takes a request and never answers.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        string cdn = "http://127.0.0.1:" + TestHost.Port + "/", slow = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
        WWW got = null;
        int successes = 0;
        List<string> errors = new List<string>();
        loader.load(cdn + "version.txt", w => { got = w; successes++; }, errors.Add);
        loader.load(cdn + "none.txt", w => successes++, errors.Add);
        loader.load(cdn + "1/readme.txt", w => successes++, errors.Add);
        // The readme request is disposed before it completes, so its callbacks never fire; this
        // leaves version.txt as the only success.
        loader.dispose(cdn + "1/readme.txt");
        // The 0.5-second timeout ends this post, because the listener reads the post but never
        // answers it.
        loader.post(slow, Encoding.UTF8.GetBytes("a=1"), w => successes++, errors.Add, 0.5f, new Dictionary<string, string> { { "X-Sign", "s1" } });
        using (Socket s = silent.AcceptSocket())
        {
            s.ReceiveTimeout = 5000;
            string request = string.Empty;
            byte[] buffer = new byte[4096];
            // The read starts at 1 only so the loop can enter; each pass appends what was
            // received, until the body "a=1" has arrived or the peer closes.
            for (int read = 1; read > 0 && !request.EndsWith("a=1"); request += Encoding.UTF8.GetString(buffer, 0, read))
            {
                read = s.Receive(buffer);
            }
            Assert.StartsWith("POST / ", request);
            Assert.Contains("X-Sign: s1\r\n", request);
            // The wait stays inside the using block so the socket remains open, which makes the
            // post end by its timeout rather than by a closed connection.
            TestHost.RunUntil(() => errors.Count == 2);
        }
        silent.Stop();
        TestHost.RunFrames(2);
        // The 404 for none.txt arrives before the timeout's null error, and the errors are kept in
        // that order.
        Assert.Equal(new[] { "404 Not Found", null }, errors);
        Assert.Equal(1, successes);
        Assert.StartsWith("big=1;small=2;", got.text);
        Assert.Same(got, loader.getWWW(cdn + "version.txt"));
        // The loader keeps no WWW for failed requests, so both look-ups give null.
        Assert.Null(loader.getWWW(cdn + "none.txt") ?? loader.getWWW(slow));
        loader.dispose(cdn + "version.txt");
        Assert.Null(loader.getWWW(cdn + "version.txt"));
        // Two requests to one URL, the second done before the first calls back: each answers with its own.
        string twice = cdn + "2/data/news.txt";
        List<string> texts = new List<string>();
        for (int i = 0; i < 2; i++)
        {
            TestHost.Write(TestHost.Cdn + "/2/data/news.txt", "text " + i);
            loader.load(twice, w => texts.Add(w.text));
            // SpinWait waits on the download itself rather than on frames, so the second load
            // finishes before the first one's callback has run.
            Assert.True(SpinWait.SpinUntil(() => loader.getWWW(twice).isDone, 5000));
        }
        TestHost.RunUntil(() => texts.Count == 2);
        Assert.Equal(new[] { "text 0", "text 1" }, texts);
    }

    [Fact]
    public void AppsFlyerLogsEachEventOncePerInstallAndRepeatsEveryTime()
    {
        Action[] logs =
        {
            AppsFlyerUtils.log_first_launch, AppsFlyerUtils.log_download_bundle, AppsFlyerUtils.log_download_complete,
            AppsFlyerUtils.log_unzip_bundle_start, AppsFlyerUtils.log_unzip_bundle_end, AppsFlyerUtils.log_game_start,
        };
        for (int start = 0; start < 2; start++)
        {
            // A new process: the run's table empty, PlayerPrefs read again from disk.
            typeof(AppsFlyerUtils).GetField("key_dict", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dictionary<string, bool>());
            Application.persistentDataPath += "/../persistent";
            // Each event is logged twice on each of the two starts, yet the once-per-install
            // events appear only once in total, while log_repeate appears on all four calls.
            foreach (Action log in logs.Concat(logs))
            {
                log();
            }
            AppsFlyerUtils.log_repeate("r");
            AppsFlyerUtils.log_repeate("r");
        }
        string[] expected = { "app_first_launch", "app_download_res", "app_download_res_complete", "app_unzip_res_start", "app_unzip_res_complete", "app_game_start", "r", "r", "r", "r" };
        Assert.Equal(expected.Select(e => "appsflyer_log(" + e + ")"), AndroidDevice.calls);
    }

    [Fact]
    public void DebugWndAnswersFromTheFlagElseFromTheDebugHost()
    {
        new GameObject("w").AddComponent<WWWLoader>();
        List<bool> answers = new List<bool>();
        DebugUtil.openDebugVersion();
        Assert.True(DebugUtil.isDebug());
        // With the flag on, the answer is true and comes from the flag, without any request.
        DebugUtil.openDebugWnd(answers.Add);
        DebugUtil.closeDebugVersion();
        Assert.False(DebugUtil.isDebug());
        IWebProxy saved = HttpClient.DefaultProxy;
        try
        {
            // With the flag off, the answer comes from the debug host through the proxy: the test
            // server answers true, and the second proxy gets no answer, which gives false.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + TestHost.Port);
            DebugUtil.openDebugWnd(answers.Add);
            TestHost.RunUntil(() => answers.Count == 2);
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
            DebugUtil.openDebugWnd(answers.Add);
            TestHost.RunUntil(() => answers.Count == 3);
        }
        finally
        {
            // The default proxy is static, so it is put back even when an assertion fails.
            HttpClient.DefaultProxy = saved;
        }
        Assert.Equal(new[] { true, true, false }, answers);
    }

    [Fact]
    public void FacebookAnswersReachTheHandlerSetForEach()
    {
        AndroidBridge bridge = new GameObject("x").AddComponent<AndroidBridge>();
        List<string> got = new List<string>();
        AndroidBridge.setShareCallBack(s => got.Add("share " + s));
        AndroidBridge.setInviteCallBack(s => got.Add("invite " + s));
        AndroidBridge.setPageLikeCallBack(s => got.Add("like " + s));
        string[] answers = { "fb_share_callback", "fb_invit_callback", "fb_check_pagelike" };
        foreach (string answer in answers)
        {
            // Each message name reaches the handler that was set for it, in the order the messages
            // are sent.
            TestHost.Send(answer, "1");
        }
        Assert.Equal(new[] { "share 1", "invite 1", "like 1" }, got);
        AndroidBridge.setShareCallBack(null);
        AndroidBridge.setInviteCallBack(null);
        AndroidBridge.setPageLikeCallBack(null);
        foreach (string answer in answers)
        {
            // After the handlers are cleared, calling the same methods directly through reflection
            // adds nothing and does not throw.
            typeof(AndroidBridge).GetMethod(answer).Invoke(bridge, new object[] { "0" });
        }
        Assert.Equal(3, got.Count);
    }

    [Fact]
    public void IOSBridgeRenamesItsObjectAndBecomesTheInstance()
    {
        IOSBridge bridge = new GameObject("x").AddComponent<IOSBridge>();
        // Adding the component renames its GameObject and makes it the static instance.
        Assert.Equal("NativeIOSUnityBridge", bridge.name);
        Assert.Same(bridge, IOSBridge.instance);
    }
}
