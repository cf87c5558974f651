/*
 * Runs the version update end to end. TestHost serves a CDN folder over HTTP on TestHost.Port, the
 * launcher runs frame by frame, and each test reads the loading label, the alert, VersionManager's
 * state and the files under TestHost.Save. The normal path fetches version.txt, compares the big
 * and small versions, downloads the new file list and its files (or a bundle zip), writes and
 * unzips them, merges files.xml, and then moves on to ELoadAssembly. version.txt is only saved
 * once all of this succeeds. Tests change the path by editing the served files or settings before
 * start, and again during the run to exercise the retries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using IxleVo;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using UnityEngine;
using Version;
using Xunit;

public class VersionUpdateTests
{
    private const string Label = "par/parBg/LoadingTextLable";
    /// <summary>
    /// Root of the launcher UI from the last start(); the text and alert helpers need it.
    /// </summary>
    private GameObject m_root;

    public VersionUpdateTests()
    {
        TestHost.Reset();
    }

    private void start()
    {
        m_root = TestHost.StartLauncher();
    }

    private void runUntilText(string text)
    {
        TestHost.RunUntil(() => TestHost.Text(m_root, Label) == text);
    }

    private static void runUntilLoaded()
    {
        // ELoadAssembly or any later state means the update phase is over and the game is loading.
        TestHost.RunUntil(() => TestHost.State >= LauncherState.ELoadAssembly);
    }

    private void runUntilAlert()
    {
        // Also requires EVersionUpdate, so an alert from another phase does not end the wait.
        TestHost.RunUntil(() => TestHost.State == LauncherState.EVersionUpdate && TestHost.AlertShown(m_root));
    }

    private static string saved(string path)
    {
        return File.ReadAllText(TestHost.Save + path);
    }

    private static VersionUpState Step
    {
        get { return VersionManager.Instance.state; }
    }

    [Fact]
    public void NothingToUpdateGoesOnToLoadTheGame()
    {
        // Same big and small versions as the installed build: nothing is downloaded and no
        // version.txt is written to the save folder.
        TestHost.Write(TestHost.Cdn + "/version.txt", "big=1;small=1;url=");
        start();
        runUntilLoaded();
        TestHost.RunFrames(1);
        Assert.Equal("v:1.1", TestHost.Text(m_root, "version"));
        Assert.Null(GameLauncher.Instance.GetComponent<VersionUpdateWnd>());
        Assert.False(File.Exists(TestHost.Save + "version.txt"));
        Assert.DoesNotContain(AndroidDevice.calls, c => c.StartsWith("StartDownLoad"));
    }

    [Fact]
    public void UpdateDownloadsWritesUnzipsAndMergesTheList()
    {
        // An empty bundle URL skips the bundle, so the update goes through the per-file downloads.
        TestHost.Setting("CONFIG_OF_DOWNLOAD_BUNDLE_URL", "");
        string list = Path.Combine(Application.streamingAssetsPath, "files.xml");
        // keep.txt is only in the local list, so the merge must keep it at version 1 while
        // news.txt is raised to 2.
        File.WriteAllText(list, File.ReadAllText(list).Replace("</fs>", "<d u=\"keep.txt\" v=\"1\" s=\"1\" z=\"1\"/><d u=\"data/news.txt\" v=\"1\" s=\"1\" z=\"1\"/></fs>"));
        TestHost.Write(TestHost.Cdn + "/2/files.xml", File.ReadAllText(Path.Combine(TestHost.Cdn, "2/files.xml"))
            .Replace("</fs>", "<d u=\"cfg/big.bin\" v=\"2\" s=\"1048576\" z=\"1048576\"/></fs>"));
        // A 1 MiB file keeps the download running long enough for a progress label to appear.
        TestHost.Write(TestHost.Cdn + "/2/cfg/big.bin", new string('x', 1048576));
        // The window refreshes the size label once 2 s of play time have passed since the last time.
        TestHost.RunUntil(() => Time.realtimeSinceStartup > 2);
        HashSet<string> texts = new HashSet<string>();
        start();
        TestHost.RunUntil(() =>
        {
            texts.Add(TestHost.Text(m_root, Label));
            return TestHost.State >= LauncherState.ELoadAssembly;
        });
        // Any one progress label is enough, since which value gets drawn depends on timing; sizes
        // are shown as MB with two decimals against a 1.00 MB total.
        Assert.Contains(texts, t => Regex.IsMatch(t, @"^Downloading \d\.\d\d MB / 1\.00 MB$"));
        Assert.Equal("News of update 1.2.\n", saved("data/news.txt"));
        Assert.Equal(1048576, new FileInfo(TestHost.Save + "cfg/big.bin").Length);
        Assert.True(File.Exists(TestHost.Save + "data/pack/two.txt"));
        // data/pack.zip is unpacked into data/pack/, and neither it nor any partial copy is left
        // behind.
        Assert.Empty(Directory.GetFiles(TestHost.Save + "data", "pack.zip*"));
        Assert.False(File.Exists(TestHost.Save + "readme.txt"));
        Dictionary<string, VersionFile> merged = new FileXmlParser().parseFile(TestHost.Save + "files.xml");
        Assert.Equal(new[] { "2", "1" }, new[] { merged["data/news.txt"].version, merged["keep.txt"].version });
        Assert.StartsWith("big=1;small=2;", saved("version.txt"));
        Assert.Equal("v:1.1", TestHost.Text(m_root, "version"));
    }

    [Fact]
    public void OffWifiTheUpdateWaitsForConsent()
    {
        TestHost.Setting("CONFIG_OF_DOWNLOAD_BUNDLE_URL", "");
        // On a carrier network the update asks first with string 1 and writes nothing until the
        // user agrees.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        start();
        runUntilAlert();
        Assert.Equal(StringRes.getStr(1), TestHost.Text(m_root, "Alert/Label"));
        Assert.False(Directory.Exists(TestHost.Save));
        TestHost.Click(m_root, "Alert/okBtn");
        runUntilLoaded();
        Assert.True(File.Exists(TestHost.Save + "data/news.txt"));
    }

    [Fact]
    public void DataOfAnOlderBigVersionIsRemovedBeforeARestart()
    {
        // Saved data claims big 0, older than the served 1: everything saved except other.txt is
        // removed, and a restart is requested.
        Directory.CreateDirectory(TestHost.Save + "Resources");
        File.WriteAllText(TestHost.Save + "Resources/a.txt", "");
        File.WriteAllText(TestHost.Save + "version.txt", "big=0;small=9;url=");
        File.WriteAllText(TestHost.Save + "other.txt", "");
        start();
        runUntilAlert();
        Assert.Equal("Old data was removed. Please restart the game.", TestHost.Text(m_root, "Alert/Label"));
        Assert.Equal(new[] { TestHost.Save + "other.txt" }, Directory.GetFileSystemEntries(TestHost.Save));
        TestHost.Click(m_root, "Alert/okBtn");
        Assert.Contains("RestartApp()", AndroidDevice.calls);
    }

    [Fact]
    public void UpdatedPluginsAskForARestart()
    {
        TestHost.Setting("CONFIG_OF_DOWNLOAD_BUNDLE_URL", "");
        // A file under Plugins/ leads to a restart request after installing, so the launcher stays
        // in EVersionUpdate instead of loading the game.
        TestHost.Write(TestHost.Cdn + "/2/files.xml", File.ReadAllText(Path.Combine(TestHost.Cdn, "2/files.xml"))
            .Replace("</fs>", "<d u=\"Plugins/code.dll\" v=\"2\" s=\"4\" z=\"4\"/></fs>"));
        TestHost.Write(TestHost.Cdn + "/2/Plugins/code.dll", "code");
        start();
        runUntilAlert();
        Assert.Equal("The update is installed. Please restart the game.", TestHost.Text(m_root, "Alert/Label"));
        Assert.Equal("code", saved("Plugins/code.dll"));
        Assert.StartsWith("big=1;small=2;", saved("version.txt"));
        Assert.Equal(LauncherState.EVersionUpdate, TestHost.State);
    }

    [Fact]
    public void ZipsThatCannotBeUnpackedStopTheUpdate()
    {
        // The served bundle is not a zip; the failure must not leave the update.tmp record behind.
        TestHost.Write(TestHost.Cdn + "/bundle/res_bundle.zip", "not a zip");
        start();
        runUntilText("Could not unpack the update");
        Assert.False(File.Exists(TestHost.Save + "update.tmp"));
        // An update's zip with an entry beside its folder (a soft hyphen fools a culture-aware prefix check).
        TestHost.Reset();
        TestHost.Setting("CONFIG_OF_DOWNLOAD_BUNDLE_URL", "");
        using (ZipArchive zip = new ZipArchive(File.Create(Path.Combine(TestHost.Cdn, "2/data/pack.zip")), ZipArchiveMode.Create))
        {
            zip.CreateEntry("../data\u00AD/escaped.txt");
        }
        start();
        runUntilText("Could not unpack the update");
        Assert.False(File.Exists(TestHost.Save + "data\u00AD/escaped.txt"));
        Assert.False(File.Exists(TestHost.Save + "version.txt"));
    }

    [Fact]
    public void MissingBundleIsFetchedAfterOneRetryOnceItIsServed()
    {
        string bundle = Path.Combine(TestHost.Cdn, "bundle/res_bundle.zip");
        byte[] zip = File.ReadAllBytes(bundle);
        // With the bundle gone the first download fails and the retry alert appears; serving the
        // bundle again before OK is clicked lets the retry succeed.
        File.Delete(bundle);
        start();
        runUntilAlert();
        Assert.Equal("Download failed. Try again?", TestHost.Text(m_root, "Alert/Label"));
        File.WriteAllBytes(bundle, zip);
        TestHost.Click(m_root, "Alert/okBtn");
        runUntilLoaded();
        Assert.True(File.Exists(TestHost.Save + "res/bundle.txt"));
    }

    [Fact]
    public void BundleSentInChunksIsFetchedWhole()
    {
        byte[] zip = File.ReadAllBytes(Path.Combine(TestHost.Cdn, "bundle/res_bundle.zip"));
        string url = "http://127.0.0.1:" + (TestHost.Port + 1);
        WebApplication chunked = WebApplication.Create();
        chunked.Urls.Add(url);
        // No length is set, so the answer goes out in chunks.
        chunked.MapGet("/res_bundle.zip", (HttpContext c) => c.Response.Body.WriteAsync(zip).AsTask());
        // Uses the port after TestHost's so both servers run at once; it is stopped in finally so
        // later tests can bind the port again.
        chunked.StartAsync().Wait();
        try
        {
            TestHost.Setting("CONFIG_OF_DOWNLOAD_BUNDLE_URL", url + "/res_bundle.zip");
            start();
            runUntilLoaded();
            Assert.True(File.Exists(TestHost.Save + "res/bundle.txt"));
        }
        finally
        {
            chunked.StopAsync().Wait();
        }
    }

    [Fact]
    public void NewBigVersionShowsTheStoreDialog()
    {
        // A higher big version cannot be patched, so the store dialog offers the url from
        // version.txt.
        TestHost.Write(TestHost.Cdn + "/version.txt", "big=2;small=0;url=http://store.example/game");
        start();
        runUntilText("A new version is in the store");
        Assert.True(TestHost.AlertShown(m_root));
        Assert.Equal("A new version is available. Download it now?", TestHost.Text(m_root, "Alert/Label"));
        Assert.Equal("Download", TestHost.Text(m_root, "Alert/cancelBtn/Label"));
        StringWriter log = new StringWriter();
        TextWriter console = System.Console.Out;
        // Clicking Download is expected to write OpenURL with the url to standard output, which is
        // captured here and restored in finally.
        System.Console.SetOut(log);
        try
        {
            TestHost.Click(m_root, "Alert/cancelBtn");
            TestHost.RunUntil(() => log.ToString().Contains("OpenURL http://store.example/game"), 5);
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.Equal(LauncherState.EVersionUpdate, TestHost.State);
    }

    [Fact]
    public void UnreachableFilesAreRetriedUntilTheyAreBack()
    {
        TestHost.Setting("CONFIG_OF_DOWNLOAD_BUNDLE_URL", "");
        // A 1 s retry delay keeps the test short, and the status label quotes this value.
        TestHost.Setting("CONFIG_OF_RETRY_DOWNLOAD_VERSION_FILE_SECOND", "1");
        string version = File.ReadAllText(Path.Combine(TestHost.Cdn, "version.txt"));
        string list = File.ReadAllText(Path.Combine(TestHost.Cdn, "2/files.xml"));
        File.Delete(Path.Combine(TestHost.Cdn, "version.txt"));
        File.Delete(Path.Combine(TestHost.Cdn, "2/files.xml"));
        string news = File.ReadAllText(Path.Combine(TestHost.Cdn, "2/data/news.txt"));
        File.Delete(Path.Combine(TestHost.Cdn, "2/data/news.txt"));
        start();
        runUntilText("Update check failed, retrying in 1 seconds");
        // A login-style page without valid version content must also count as a failed fetch and
        // lead to another retry.
        TestHost.Write(TestHost.Cdn + "/version.txt", "<html>Sign in to the Wi-Fi; big=x</html>");
        TestHost.RunUntil(() => Step == VersionUpState.DOWN_VER_FILE);
        TestHost.RunUntil(() => Step == VersionUpState.DOWN_VER_FILE_RETRY);
        TestHost.Write(TestHost.Cdn + "/version.txt", version);
        // With version.txt back but files.xml still missing, the download of the list fails and
        // retries.
        runUntilText("Download failed, retrying...");
        CountingProxy proxy = new CountingProxy();
        IWebProxy direct = HttpClient.DefaultProxy;
        // HttpClient.DefaultProxy is process-wide, so it is replaced only while requests are
        // counted and restored in finally.
        HttpClient.DefaultProxy = proxy;
        try
        {
            TestHost.Write(TestHost.Cdn + "/2/files.xml", list);
            // Once the list is served, the downloader asks for news.txt, which is still missing.
            TestHost.RunUntil(() => proxy.news > 0);
            float first = Time.realtimeSinceStartup;
            TestHost.RunUntil(() => Time.realtimeSinceStartup > first + 0.5f);
            // No second request for the missing news.txt within half a second of the first, so a
            // failed file is not retried at once.
            Assert.Equal(1, proxy.news);
        }
        finally
        {
            HttpClient.DefaultProxy = direct;
        }
        // Serving news.txt again lets a later retry finish the update.
        TestHost.Write(TestHost.Cdn + "/2/data/news.txt", news);
        runUntilLoaded();
        Assert.StartsWith("big=1;small=2;", saved("version.txt"));
        Assert.Equal(news, saved("data/news.txt"));
    }

    // Goes direct, counting the requests for news.txt.
    private class CountingProxy : IWebProxy
    {
        /// <summary>
        /// Counts bypass checks for paths ending in /news.txt; the test reads it while frames run.
        /// </summary>
        public int news;

        public ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri uri)
        {
            // Returning null here while IsBypassed returns true sends every request direct.
            return null;
        }

        public bool IsBypassed(Uri uri)
        {
            news += uri.AbsolutePath.EndsWith("/news.txt") ? 1 : 0;
            return true;
        }
    }

    [Fact]
    public void ServerBehindTheClientWaits()
    {
        // A server small version of 0, below the installed 1, means the server is behind: the
        // launcher waits in GAME_SERVER_UPDATING and saves nothing.
        TestHost.Write(TestHost.Cdn + "/version.txt", "big=1;small=0;url=");
        start();
        runUntilText("The server is being updated, please wait");
        // Twenty more frames show that the wait does not end by itself.
        TestHost.RunFrames(20);
        Assert.Equal(VersionUpState.GAME_SERVER_UPDATING, Step);
        Assert.Equal(LauncherState.EVersionUpdate, TestHost.State);
        Assert.False(Directory.Exists(TestHost.Save));
    }

    [Fact]
    public void BundleIsFetchedAndUnpackedOnce()
    {
        // The zip of a first start whose unzip was cut short.
        Directory.CreateDirectory(TestHost.Save);
        // A leftover res_bundle.zip in the save folder must still lead to exactly one
        // StartDownLoad, and the zip is gone after unpacking.
        File.Copy(Path.Combine(TestHost.Cdn, "bundle/res_bundle.zip"), TestHost.Save + "res_bundle.zip");
        start();
        runUntilLoaded();
        Assert.Single(AndroidDevice.calls, c => c.StartsWith("StartDownLoad"));
        // update.tmp records the URL of the installed bundle.
        Assert.Equal("http://127.0.0.1:" + TestHost.Port + "/bundle/res_bundle.zip", saved("update.tmp"));
        Assert.False(File.Exists(TestHost.Save + "res_bundle.zip"));
        File.Delete(TestHost.Save + "res/bundle.txt");
        // The next start of the same install, with a newer small version on the server.
        string keep = Path.Combine(TestHost.Root, "keep");
        // Moving the save folder aside keeps it through Reset, then it is put back as the saved
        // data of the next start.
        Directory.Move(TestHost.Save, keep);
        TestHost.Reset();
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.Move(keep, TestHost.Save);
        TestHost.Write(TestHost.Cdn + "/version.txt", "big=1;small=3;url=");
        TestHost.Write(TestHost.Cdn + "/3/files.xml", File.ReadAllText(Path.Combine(TestHost.Cdn, "2/files.xml")));
        start();
        runUntilLoaded();
        // update.tmp names the same bundle URL, so the bundle is not fetched again and the deleted
        // res/bundle.txt stays missing, while the small update still raises version.txt to 3.
        Assert.DoesNotContain(AndroidDevice.calls, c => c.StartsWith("StartDownLoad"));
        Assert.False(File.Exists(TestHost.Save + "res/bundle.txt"));
        Assert.StartsWith("big=1;small=3;", saved("version.txt"));
    }

    [Fact]
    public void FailedWriteStopsTheUpdate()
    {
        TestHost.Setting("CONFIG_OF_DOWNLOAD_BUNDLE_URL", "");
        // A folder at the target path makes writing news.txt fail; the update stops in
        // FAILED_ON_SAVE and never writes version.txt.
        Directory.CreateDirectory(TestHost.Save + "data/news.txt");
        start();
        runUntilText("Could not save the update");
        TestHost.RunFrames(10);
        Assert.Equal(VersionUpState.FAILED_ON_SAVE, Step);
        Assert.Equal(LauncherState.EVersionUpdate, TestHost.State);
        Assert.False(File.Exists(TestHost.Save + "version.txt"));
    }
}
