/*
 * Checks account login, binding and unbinding through BindAccountInfo against the server that
 * TestHost runs locally. The answer helper starts a request and pumps frames until its callback
 * gives a result, so every call here finishes before the next one starts. The constructor resets
 * the host, adds the WWWLoader that the requests go through, and reads the config and host lists
 * before it creates the account object, and that order matters. Dispose puts back the device id,
 * which some tests change so they can act as a second phone. Within one test, the logins, binds
 * and checks build on each other's server state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AccountTests : IDisposable
{
    /// <summary>
    /// This is saved at construction so that Dispose can restore it after a test swaps the device
    /// id.
    /// </summary>
    private readonly string m_device = SystemInfo.deviceUniqueIdentifier;
    private readonly BindAccountInfo m_info;

    public AccountTests()
    {
        TestHost.Reset();
        // The loader has to exist before any account request, because oldDeviceCall later reads
        // the requests from WWWLoader.Instance.
        UtilsGame.addComponent<WWWLoader>(new GameObject("Loader"));
        // The settings are read before BindAccountInfo is made, so the account object sees the
        // configured account server.
        readSettings();
        m_info = new BindAccountInfo();
    }

    public void Dispose()
    {
        SystemInfo.deviceUniqueIdentifier = m_device;
    }

    [Fact]
    public void DeviceLoginGivesAUidAndNoBinding()
    {
        Assert.Matches("^[0-9]+$", (string)deviceLogin());
        Assert.False(m_info.isBindFacebook || m_info.isBindGoogle || m_info.isBindGameCenter);
    }

    [Fact]
    public void FacebookLoginAfterABindGivesThatAccount()
    {
        object uid = deviceLogin();
        Assert.Equal("ok", fbBind());
        // A new BindAccountInfo under another device id acts as a different phone that has no
        // local binding.
        SystemInfo.deviceUniqueIdentifier = "new-phone";
        BindAccountInfo other = new BindAccountInfo();
        Assert.Equal(uid, answer(a => other.fbLogin("fb1", u => a(u), e => a(e))));
        Assert.True(other.isBindFacebook);
        Assert.Equal("Zoë Ann", other.fbName);
        // The login put this device on that account, so its unbind frees the id.
        Assert.Equal("ok", answer(a => other.fbUnBind(() => a("ok"), e => a(e))));
        Assert.Equal(false, checkFb());
    }

    [Fact]
    public void GoogleLoginOfAnUnboundOrBindOfAHeldAccountGivesItsError()
    {
        // No device has bound this Google account yet, so the login answers with an error code
        // instead of a uid.
        Assert.Equal(-6, answer(a => m_info.googleLogin("ann@mail.example", "g1", u => a(u), e => a(e))));
        object uid = deviceLogin();
        Assert.Equal("ok", googleBind());
        // newGame gives a fresh uid, and binding that uid to the account the first uid holds fails
        // with its own error.
        Assert.NotEqual(uid, answer(a => m_info.newGame(u => a(u), e => a(e))));
        Assert.Equal(-10, googleBind());
    }

    [Fact]
    public void UnbindThenCheckSaysNotBound()
    {
        Assert.Equal("ok", fbBind());
        Assert.Equal(true, checkFb());
        Assert.Equal("ok", answer(a => m_info.fbUnBind(() => a("ok"), e => a(e))));
        Assert.Equal(false, checkFb());
    }

    [Fact]
    public void UnansweredRequestGivesErrorZeroAndTheNextGoesToTheNextHost()
    {
        // The account server on a loopback address nothing listens on, whose next HOST entry is the stand-in's.
        TestHost.Setting("CONFIG_OF_ACCOUNT_SERVER", "http://127.0.0.2:" + TestHost.Port);
        // Appending to config.ini only takes effect after both the config and the host list are
        // read again.
        File.AppendAllText(Application.streamingAssetsPath + "/config.ini", "SPARE=127.0.0.2,127.0.0.1;\n");
        readSettings();
        // The first request goes to the silent address and reports error 0, and the retry reaches
        // the next host and gets a string uid.
        Assert.Equal(0, deviceLogin());
        Assert.IsType<string>(deviceLogin());
    }

    [Fact]
    public void LoginSayingOldDeviceMarksTheDeviceAndTellsTheServerOnce()
    {
        // An earlier install marked this device on the server.
        new HttpClient().GetStringAsync("http://127.0.0.1:" + TestHost.Port + "/account/olddevice?deviceid=" + SystemInfo.deviceUniqueIdentifier).Wait();
        deviceLogin();
        Assert.True(m_info.isOldDevice);
        Assert.True(new BindAccountInfo().isOldDevice);
        // isOldDeviceOnServer is private, so it is read through reflection, and RunUntil waits
        // until the report to the server has finished.
        FieldInfo told = typeof(BindAccountInfo).GetField("isOldDeviceOnServer", BindingFlags.NonPublic | BindingFlags.Instance);
        TestHost.RunUntil(() => (bool)told.GetValue(m_info));
        WWW call = oldDeviceCall();
        // The loader keeps one WWW per URL, so getting the same instance back shows that the
        // second login sent no new olddevice request.
        deviceLogin();
        Assert.Same(call, oldDeviceCall());
    }

    private static void readSettings()
    {
        ConfigFileParser.Instance.parseWithFilePath(Application.streamingAssetsPath + "/config.ini");
        HostUtilInternal.parserHost();
    }

    // Runs one request to its answer: a uid, "ok" or a check's bool on success, the error code otherwise.
    private static object answer(Action<Action<object>> request)
    {
        // Null means no answer yet, so a callback that passed null would not end the wait.
        object result = null;
        request(r => result = r);
        TestHost.RunUntil(() => result != null);
        return result;
    }

    private object deviceLogin()
    {
        return answer(a => m_info.deviceLogin(u => a(u), e => a(e)));
    }

    private object fbBind()
    {
        return answer(a => m_info.fbBind("fb1", "Zoë Ann", () => a("ok"), e => a(e)));
    }

    private object googleBind()
    {
        return answer(a => m_info.googleBind("ann@mail.example", "g1", () => a("ok"), e => a(e)));
    }

    private object checkFb()
    {
        // The failure callback passes the string "error", so a failed check can be told apart from
        // a false result.
        return answer(a => m_info.checkFbBind("fb1", b => a(b), () => a("error")));
    }

    // The olddevice request the loader holds (it keeps one per URL, replaced by a new one).
    private static WWW oldDeviceCall()
    {
        // m_wwwDict is private, so it is read through reflection, and Single throws unless exactly
        // one olddevice URL is held.
        Dictionary<string, WWW> requests = (Dictionary<string, WWW>)typeof(WWWLoader).GetField("m_wwwDict", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WWWLoader.Instance);
        return requests.Single(r => r.Key.Contains("/account/olddevice")).Value;
    }
}
