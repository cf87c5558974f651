/*
 * Tests launcher helpers that need no running launcher: host rotation in URLs, parsing and merging
 * of the file-list XML, parsing of version text, time formatting and cost, and saving files and
 * finding paths. Each test still begins with TestHost.Reset because the config parser and
 * AppConfig.Language are shared static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Version;
using Xunit;

public class UtilityTests
{
    public UtilityTests()
    {
        TestHost.Reset();
    }

    [Fact]
    public void HostUtilRotatesThroughTheConfiguredHosts()
    {
        // Hosts are read from the parsed config, so parserHost has to run after the config is
        // parsed.
        ConfigFileParser.Instance.parseWithFilePath(FileUtils.getConfigPath());
        HostUtilInternal.parserHost();
        string url = "http://127.0.0.1:9/a?h=127.0.0.1";
        Assert.Equal("http://localhost:9/a?h=localhost", HostUtilInternal.fetchUrl(url, url));
        // A second URL that differs from the first leaves the first unchanged.
        Assert.Equal(url, HostUtilInternal.fetchUrl(url, "http://localhost/"));
        Assert.Equal(url, HostUtilInternal.fetchUrl(url, "http://other.example/"));
        // A URL whose host is not one of the configured hosts is never rewritten.
        Assert.Equal("http://other.example/b", HostUtilInternal.fetchUrl("http://other.example/b", url));
    }

    [Fact]
    public void FileXmlParserReadsFoldersAndMergesLists()
    {
        // Nested f elements name folders, so b is keyed as ui/x/b; p="1" marks a as priority, and
        // b's p="2" is not priority.
        string main = TestHost.Write(TestHost.Root + "/main.xml", "<fs v=\"1\"><d u=\"a\" v=\"1\" s=\"10\" z=\"5\" p=\"1\"/><f n=\"ui\"><f n=\"x\"><d u=\"b\" v=\"1\" s=\"20\" p=\"2\"/></f></f></fs>");
        string patch = TestHost.Write(TestHost.Root + "/patch.xml", "<fs v=\"2\" md5=\"m\"><d u=\"a\" v=\"2\" s=\"1\" z=\"1\"/><d u=\"c\" v=\"2\" s=\"1\" z=\"1\"/></fs>");
        FileXmlParser parser = new FileXmlParser();
        Dictionary<string, VersionFile> files = parser.parseFile(main);
        Assert.Equal(new[] { "a", "ui/x/b" }, files.Keys);
        Assert.True(files["a"].priority);
        Assert.False(files["ui/x/b"].priority);
        // size comes from z, which b lacks, so it is 0 even though its s of 20 still counts below.
        Assert.Equal(0u, files["ui/x/b"].size);
        // Totals: two files, a z sum of 5 (from a only) and an s sum of 10 + 20 = 30.
        Assert.Equal(new uint[] { 2, 5, 30 }, new[] { parser.fileCount, parser.fileTotalByte, parser.fileSpaceUsageByte });
        string merged = Path.Combine(TestHost.Root, "merged.xml");
        // By default main's version wins for an entry both lists have, entries only in the patch
        // are added, main entries missing from the patch are dropped, and the version attribute
        // comes from the patch.
        FileXmlParser.mergeXml(main, patch, merged);
        files = parser.parseFile(merged);
        Assert.Equal("2", parser.smallVersion);
        Assert.Equal(new[] { "1", "2" }, new[] { files["a"].version, files["c"].version });
        Assert.False(files.ContainsKey("ui/x/b"));
        // With the last argument true the patch entry wins instead, so a becomes version 2.
        FileXmlParser.mergeXml(main, patch, merged, true);
        Assert.Equal("2", parser.parseFile(merged)["a"].version);
    }

    [Fact]
    public void VersionTextIsParsedAndAMalformedOneRefused()
    {
        VerionInfo info = new VerionInfo();
        // Spaces around keys and values are trimmed, bundleVersion takes small's value, and only
        // the first "=" splits a pair, so the url keeps "?a=b".
        Assert.True(info.parseVersionContent("big=1; small = 3 ;url=http://x/?a=b"));
        Assert.Equal(new[] { "1", "3", "3", "http://x/?a=b" }, new[] { info.bigVersion, info.smallVersion, info.bundleVersion, info.newPacketUrl });
        // Text without small and url, or null text, is refused.
        Assert.False(new VerionInfo().parseVersionContent("big=1"));
        Assert.False(new VerionInfo().parseVersionContent(null));
    }

    [Fact]
    public void TimeUtilsFormatsAndCounts()
    {
        // 86400 + 3725 seconds is one day plus 1 h 2 min 5 s after the epoch, shown in UTC.
        Assert.Equal("1970-01-02 01:02:05", TimeUtils.formatTime("yyyy-MM-dd HH:mm:ss", 86400 + 3725));
        Assert.Equal("01:02:05", TimeUtils.formatTime(3725));
        // Hours do not wrap at 24: 360000 s is shown as 100:00:00.
        Assert.Equal("100:00:00", TimeUtils.formatTime(360000));
        // The short form counts whole minutes: 3725 s is 62 min 5 s.
        Assert.Equal("62:05", TimeUtils.formatShotTime(3725));
        DateTime day = TimeUtils.getDateTime(86400);
        Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), day);
        // Unix seconds on a summer date, where daylight saving is in force.
        string zone = Environment.GetEnvironmentVariable("TZ");
        // New York is on daylight saving time in July, so local noon is 16:00 UTC, which is
        // 1719849600; ClearCachedData makes TimeZoneInfo read the new TZ.
        Environment.SetEnvironmentVariable("TZ", "America/New_York");
        TimeZoneInfo.ClearCachedData();
        try
        {
            Assert.Equal(1719849600, TimeUtils.getUnixTimeInt(new DateTime(2024, 7, 1, 12, 0, 0, DateTimeKind.Local)));
        }
        finally
        {
            // The previous zone is restored even if the assert fails, because TZ is process-wide
            // and would skew later tests.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
        // One second past each hour mark the expected cost steps through 0, 45 and 68 for the
        // arguments 90 and 4.
        Assert.Equal(new[] { 0, 45, 68 }, new[] { TimeUtils.GetCostByTime(90, 4, 0), TimeUtils.GetCostByTime(90, 4, 3601), TimeUtils.GetCostByTime(90, 4, 7201) });
        // The range allows for the clock ticking between the two GetTime calls; once the time is
        // past the end the result is clamped to 0.
        Assert.InRange(TimeUtils.getLeftTime(TimeUtils.GetTime() - 10, 100), 89, 90);
        Assert.Equal(0, TimeUtils.getLeftTime(TimeUtils.GetTime() - 200, 100));
    }

    [Fact]
    public void FileUtilsSavesDeletesAndFindsPaths()
    {
        string dir = TestHost.Save + "new/";
        Assert.True(FileUtils.saveFile(dir + "t/a.txt", "old"));
        // The backslash counts as a separator, so this overwrites the file saved just before.
        Assert.True(FileUtils.saveFile(dir + "t\\a.txt", "hi"));
        Assert.Equal("hi", File.ReadAllText(dir + "t/a.txt"));
        Assert.True(FileUtils.saveFile(dir + "b/c.bin", new byte[] { 1, 2 }));
        Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(dir + "b/c.bin"));
        // A path with no folder part is refused.
        Assert.False(FileUtils.saveFile("bare.txt", "x"));
        FileUtils.delFile(dir + "t\\a.txt");
        Assert.False(File.Exists(dir + "t/a.txt"));
        FileUtils.deleteDirectory(dir);
        Assert.False(Directory.Exists(dir));
        long free = new DriveInfo(TestHost.Root).AvailableFreeSpace;
        // The 64 MiB window allows for other writes to the drive between the two readings.
        Assert.InRange(FileUtils.getFreeSpace(TestHost.Root), free - (1L << 26), free + (1L << 26));
        string assets = Application.streamingAssetsPath + "/";
        Assert.Equal(assets + "config.ini", FileUtils.getConfigPath());
        // The extension path follows the current language in lower case, while the default path is
        // always the English one.
        AppConfig.Language = ELanguage.AR;
        Assert.Equal(assets + "config_extend_ar.ini", FileUtils.getConfigExtPath());
        Assert.Equal(assets + "config_extend_en.ini", FileUtils.getDefaultConfigExtPath());
        Assert.True(File.Exists(FileUtils.getConfigExtPath()));
    }
}
