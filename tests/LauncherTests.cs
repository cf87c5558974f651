/*
 * Tests the GameLauncher start sequence end to end with StartLauncher, stepping frames until a
 * given LauncherState is reached. Covered are the sample update that ends in the running game, the
 * back-key exit dialog, the hidden debug switch, the language and extension-file choice, and the
 * CDN look-up. Application.RunFrame returning false shows that the application quit. Settings and
 * CDN files are written before the launcher starts, because the start reads them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using ArabicSupportInternal;
using UnityEngine;
using Xunit;

public class LauncherTests
{
    public LauncherTests()
    {
        TestHost.Reset();
    }

    [Fact]
    public void StartsThroughTheSampleUpdateToTheGame()
    {
        GameObject root = TestHost.StartLauncher();
        TestHost.RunUntil(() => TestHost.State == LauncherState.EGameRunning);
        TestHost.RunFrames(2);
        // The loading window's root is destroyed once the game runs.
        Assert.True(root == null);
        // The update saved the version file, a data pack and a resource bundle.
        Assert.StartsWith("big=1;small=2;", File.ReadAllText(TestHost.Save + "version.txt"));
        Assert.True(File.Exists(TestHost.Save + "data/pack/one.txt"));
        Assert.True(File.Exists(TestHost.Save + "res/bundle.txt"));
        // Once the game runs the back key does nothing: no dialog on the gone window, no error.
        StringWriter errors = new StringWriter();
        TextWriter stderr = Console.Error;
        Console.SetError(errors);
        Input.PressKey(KeyCode.Escape);
        bool running = Application.RunFrame();
        Console.SetError(stderr);
        Assert.True(running);
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void BackKeyShowsTheExitDialogWhoseCancelClosesItAndOkQuits()
    {
        GameObject root = TestHost.StartLauncher();
        Transform ok = root.transform.Find("Alert/okBtn");
        // okBtn is moved here so the test can later check that a one-button dialog puts it back.
        ok.localPosition = new Vector3(-90, -40, 0);
        // Before ESdkInit, the back key shows no dialog.
        pressBack();
        Assert.False(TestHost.AlertShown(root));
        TestHost.RunUntil(() => TestHost.State >= LauncherState.ESdkInit);
        pressBack();
        Assert.True(TestHost.AlertShown(root));
        Assert.Equal("Do you want to quit the game?", TestHost.Text(root, "Alert/Label"));
        Assert.Equal("OK", TestHost.Text(root, "Alert/okBtn/Label"));
        Assert.Equal("Cancel", TestHost.Text(root, "Alert/cancelBtn/Label"));
        TestHost.Click(root, "Alert/cancelBtn");
        Assert.False(TestHost.AlertShown(root));
        Assert.True(Application.RunFrame());
        // After a one-button dialog, the next dialog has both buttons where they were.
        GameLauncher.Instance.showAlertOneBtn("one", "OK", "Quit");
        // The one-button dialog hides the cancel button.
        Assert.False(root.transform.Find("Alert/cancelBtn").gameObject.activeSelf);
        TestHost.Click(root, "Alert/okBtn");
        pressBack();
        Assert.True(root.transform.Find("Alert/cancelBtn").gameObject.activeSelf);
        // The next dialog restores both the cancel button and okBtn's original position.
        Assert.Equal(new Vector3(-90, -40, 0), ok.localPosition);
        TestHost.Click(root, "Alert/okBtn");
        // OK on the exit dialog quits the application.
        Assert.False(Application.RunFrame());
    }

    [Fact]
    public void DebugSwitchOpensTheDebugVersionAndClosesIt()
    {
        IWebProxy proxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + TestHost.Port);
        try
        {
            // Without a version text the start waits at the version check, with the window up.
            File.Delete(TestHost.Cdn + "/version.txt");
            GameObject root = TestHost.StartLauncher();
            TestHost.RunUntil(() => TestHost.State == LauncherState.EVersionUpdate);
            Assert.Equal("open debug version?", clickDebug(root));
            Assert.True(DebugUtil.isDebug());
            // Confirming the switch quits, so the launcher is started again to see the debug
            // version.
            Assert.False(Application.RunFrame());

            // The debug version reads its CDN from debug_config.ini, and the version label ending
            // in " Debug" shows that this config was used.
            TestHost.Setting("CONFIG_OF_DEFAULT_CDN_URL", "http://localhost:" + TestHost.Port, "debug_config.ini");
            root = TestHost.StartLauncher();
            TestHost.RunUntil(() => TestHost.Text(root, "version").EndsWith(" Debug"));
            Assert.Equal("http://localhost:" + TestHost.Port, GameLauncher.getCDNUrl());
            Assert.Equal("close debug version?", clickDebug(root));
            Assert.False(DebugUtil.isDebug());
            Assert.False(Application.RunFrame());
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
        }
    }

    [Fact]
    public void LanguageOffForcesTheDefaultLanguageAndItsExtensionFile()
    {
        TestHost.Setting("CONFIG_OF_MUTIL_LANGUAGE_OFF", "1");
        TestHost.Setting("CONFIG_OF_DEFAULT_LANGUAGE", "1");
        // The forced default gives Arabic, so the OK label comes shaped from the Arabic extension
        // file.
        Assert.Equal(ArabicFixer.Fix("موافق", false, false), exitOkText());
        Assert.Equal(ELanguage.AR, AppConfig.Language);
    }

    [Fact]
    public void MissingExtensionFileFallsBackToEnglish()
    {
        Application.systemLanguage = SystemLanguage.Arabic;
        // Without the Arabic extension file, the labels fall back to English.
        File.Delete(Application.streamingAssetsPath + "/config_extend_ar.ini");
        Assert.Equal("OK", exitOkText());
    }

    // The review flag picks the "review" look-up; otherwise only a ChineseSimplified system asks one.
    [Theory]
    [InlineData(SystemLanguage.English, "1", "http://localhost:", true)]
    [InlineData(SystemLanguage.ChineseSimplified, "0", "http://localhost:", true)]
    [InlineData(SystemLanguage.ChineseSimplified, "0", "localhost:", false)]
    [InlineData(SystemLanguage.English, "0", "http://localhost:", false)]
    public void CdnLookUpAnswerStartingWithHttpBecomesTheCdn(SystemLanguage language, string review, string answer, bool taken)
    {
        Application.systemLanguage = language;
        answer += TestHost.Port;
        File.WriteAllText(TestHost.Cdn + "/review_flag.txt", review);
        // The answer is written to the look-up path that the review flag selects.
        File.WriteAllText(TestHost.Cdn + (review == "1" ? "/cdn_lookupreview" : "/cdn_lookup"), answer);
        TestHost.StartLauncher();
        TestHost.RunUntil(() => TestHost.State >= LauncherState.ESdkInit);
        Assert.Equal(review == "1", GameLauncher.isIOSReview);
        // Only an answer starting with http replaces the default CDN.
        Assert.Equal(taken ? answer : "http://127.0.0.1:" + TestHost.Port, GameLauncher.getCDNUrl());
    }

    private static void pressBack()
    {
        Input.PressKey(KeyCode.Escape);
        TestHost.RunFrames(1);
    }

    private static string exitOkText()
    {
        GameObject root = TestHost.StartLauncher();
        TestHost.RunUntil(() => TestHost.State >= LauncherState.ESdkInit);
        pressBack();
        return TestHost.Text(root, "Alert/okBtn/Label");
    }

    // 21 clicks on the loading window's background, then OK on the question they raise.
    private static string clickDebug(GameObject root)
    {
        // Twenty clicks raise nothing; the twenty-first raises the question.
        for (int i = 0; i < 20; i++)
        {
            root.SendMessage("OnClick");
        }
        Assert.False(TestHost.AlertShown(root));
        root.SendMessage("OnClick");
        TestHost.RunUntil(() => TestHost.AlertShown(root));
        string question = TestHost.Text(root, "Alert/Label");
        TestHost.Click(root, "Alert/okBtn");
        return question;
    }
}
