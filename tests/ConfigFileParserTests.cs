/*
 * Tests ConfigFileParser: how it reads the line rules of an ini file, how later content is merged
 * into existing sections, and how sections are edited with replaceStr and deleteSection. Arabic
 * messages are shaped for display but stored raw, so reads give back the raw text. LoggerHelper's
 * level masking and exception reports are checked by capturing the console output. The parser is a
 * shared instance, so the state left by one parse carries into the next within a test.
 */
using System;
using System.IO;
using ArabicSupportInternal;
using UnityEngine;
using Xunit;

public class ConfigFileParserTests
{
    private readonly ConfigFileParser m_cfg;

    public ConfigFileParserTests()
    {
        TestHost.Reset();
        m_cfg = ConfigFileParser.Instance;
    }

    [Fact]
    public void ParsesAFileByItsLineRules()
    {
        // Comment lines and blank lines are skipped, and names and keys are trimmed. A value runs
        // from the first = to the last ;, so "a = b=c;d ;" gives "b=c;d". A line with no ; (y=2)
        // ends the parse, which drops z and the whole of [U].
        m_cfg.parseWithFilePath(TestHost.Write(TestHost.Root + "/a.ini", "# note\n\n  [S]  \n# c=no;\n  a = b=c;d ;\n=e;\n[T]\nx=1;\ny=2\nz=3;\n[U]\nu=4;\n"));
        Assert.Equal("b=c;d", m_cfg.getValue("S", "a"));
        Assert.Equal("e", m_cfg.getValue("S", ""));
        // A missing key gives the empty string, which shows the commented-out line was never
        // stored.
        Assert.Equal(string.Empty, m_cfg.getValue("S", "# c"));
        Assert.Equal(new[] { "1" }, m_cfg.getAll("T"));
        Assert.Null(m_cfg.getAll("U"));
        m_cfg.parseWithFilePath(TestHost.Write(TestHost.Root + "/b.ini", "k=v;\n[V]\nk=v;\n"));
        // A key that comes before any section ends the parse, so [V] is never read.
        Assert.Null(m_cfg.getAll("V"));
    }

    [Fact]
    public void MergesFilesAndEditsSections()
    {
        m_cfg.parseWithFilePath(TestHost.Write(TestHost.Root + "/a.ini", "[S]\na=1;\nb=old {0};\n[H]\nh=x,y;\n"));
        // Content saved with CRLF ends reads as with LF ones.
        m_cfg.parseWithFileContent("[S]\r\na=2;\r\nc=3;\r\n");
        Assert.Equal("2", m_cfg.getValue("S", "a"));
        // replaceStr substitutes the text in every value of the section.
        m_cfg.replaceStr("S", "{0}", "new");
        Assert.Equal(new[] { "2", "old new", "3" }, m_cfg.getAll("S"));
        m_cfg.deleteSection("S");
        Assert.Null(m_cfg.getAll("S"));
        // After the section is deleted, getAll gives null and getValue gives the empty string.
        Assert.Equal(string.Empty, m_cfg.getValue("S", "a"));
        Assert.Equal(new[] { "x,y" }, m_cfg.getAll("H"));
    }

    [Fact]
    public void ShapesArabicMessagesWhenReadAndKeepsThemRaw()
    {
        Application.systemLanguage = SystemLanguage.Arabic;
        GameObject root = TestHost.StartLauncher();
        TestHost.RunUntil(() => TestHost.State >= LauncherState.ECheckVersion);
        string raw = "جارٍ البحث عن تحديثات...";
        string shaped = ArabicFixer.Fix(raw, false, false);
        Assert.NotEqual(raw, shaped);
        // The loading label shows the shaped form of the message.
        Assert.Equal(shaped, TestHost.Text(root, "par/parBg/LoadingTextLable"));
        Assert.Contains(raw, m_cfg.getAll("MESSAGE"));
        m_cfg.parseWithFileContent("[SETTING]\nX=" + raw + ";\n");
        Assert.Equal(raw, m_cfg.getValue("SETTING", "X"));
        AppConfig.Language = ELanguage.EN;
        // The stored message stays raw even after the language is switched away from Arabic.
        Assert.Equal(raw, m_cfg.getValue("MESSAGE", "VERSIONUP_MSG_DOWN_VERSION_FILE"));
    }

    [Fact]
    public void LoggerMasksLevelsAndReportsExceptions()
    {
        TestHost.StartLauncher();
        TestHost.RunUntil(() => TestHost.State >= LauncherState.ECheckVersion);
        StringWriter log = new StringWriter();
        // The console writers are swapped so the log can be read, and they are restored in
        // finally.
        TextWriter output = Console.Out, error = Console.Error;
        Console.SetOut(log);
        Console.SetError(log);
        try
        {
            LoggerHelper.Debug("hidden");
            LoggerHelper.Info("shown");
            LoggerHelper.Except(new InvalidOperationException("boom"));
            LoggerHelper.ProcessExceptionReport("plain", "", LogType.Log);
            LoggerHelper.ProcessExceptionReport("thrown", "", LogType.Exception);
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
        }
        string text = log.ToString();
        Assert.DoesNotContain("hidden", text);
        Assert.Contains("[INFO] shown", text);
        Assert.Contains("[EXCEPT] System.InvalidOperationException: boom", text);
        Assert.Contains("report (app 0a1b2c3d4e) InvalidOperationException: boom", text);
        Assert.Contains("report (app 0a1b2c3d4e) Exception: thrown", text);
        // An entry of type Log is not reported, while an Exception entry is.
        Assert.DoesNotContain("plain", text);
    }
}
