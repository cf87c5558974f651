using System;
using System.Collections.Generic;
using System.Diagnostics;
using LoggerService;

namespace LoggerService
{
	public enum LogLevel
	{
		DEBUG,
		INFO,
		WARNING,
		ERROR,
		EXCEPT
	}
}

/// <summary>
/// Writes through UnityEngine.Debug; a masked level is not written. Exceptions also go to the
/// reporter given to registReport.
/// </summary>
public static class LoggerHelper
{
	public delegate void ReportExceptionDelegate(string name, string message, string stackTrace);

	private static readonly HashSet<LogLevel> m_masked = new HashSet<LogLevel>();
	private static ReportExceptionDelegate m_report;

	// Starts afresh: no level masked, no reporter.
	public static void Init()
	{
		m_masked.Clear();
		m_report = null;
	}

	public static void Mask(LogLevel level)
	{
		m_masked.Add(level);
	}

	public static void registReport(ReportExceptionDelegate report)
	{
		m_report = report;
	}

	public static void Debug(object msg, bool withTrace = false, int frames = 0)
	{
		write(LogLevel.DEBUG, msg, withTrace, frames);
	}

	public static void Info(object msg, bool withTrace = false)
	{
		write(LogLevel.INFO, msg, withTrace, 0);
	}

	public static void Except(Exception e)
	{
		write(LogLevel.EXCEPT, e, false, 0);
		if (m_report != null)
		{
			m_report(e.GetType().Name, e.Message, e.StackTrace);
		}
	}

	// The crash reporter's log callback: an exception Unity logged goes to the reporter; other
	// lines are already in the log, so nothing is written here.
	public static void ProcessExceptionReport(string message, string stackTrace, UnityEngine.LogType type)
	{
		if (type == UnityEngine.LogType.Exception && m_report != null)
		{
			m_report(type.ToString(), message, stackTrace);
		}
	}

	private static void write(LogLevel level, object msg, bool withTrace, int frames)
	{
		if (m_masked.Contains(level))
		{
			return;
		}
		string text = "[" + level + "] " + msg;
		if (withTrace)
		{
			// Skips write and the public method, then the frames the caller asks to skip.
			text += "\n" + new StackTrace(2 + frames, true);
		}
		if (level == LogLevel.EXCEPT || level == LogLevel.ERROR)
		{
			UnityEngine.Debug.LogError(text);
		}
		else if (level == LogLevel.WARNING)
		{
			UnityEngine.Debug.LogWarning(text);
		}
		else
		{
			UnityEngine.Debug.Log(text);
		}
	}
}
