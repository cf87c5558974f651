using System;
using UnityEngine;

/// <summary>
/// 计算时间的类
/// </summary>
public class TimeUtils
{
	public TimeUtils ()
	{
	}
    #region 获取时间
    private static DateTime timeStamp = new DateTime(1970, 1, 1);
    /// <summary>
    /// 获取当前时间的时间戳
    /// </summary>
    public static int GetTime()
    {
        // 10,000,000 ticks per second give whole Unix seconds; ToInt32 throws once the value
        // passes int.MaxValue.
        long unixTime = ((DateTime.UtcNow.Ticks - timeStamp.Ticks) / 10000000);
        return System.Convert.ToInt32(unixTime);
    }
    /// <summary>
    /// 获取当前时间的毫秒数
    /// </summary>
    /// <param name="isreal">If set to <c>true</c> isreal.</param>
    public static int  GetTimeStampMS(bool isreal = true)
    {
		if (isreal)
        {
            // Real time keeps counting while the game is paused or time-scaled; Time.time does
            // not.
            return (int)(Time.realtimeSinceStartup * 1000);
        }
        else
        {
            return (int)(Time.time * 1000);
        }
    }
    #endregion

    
    /// <summary>
    /// 把时间戳转为格式化的字符串
    /// </summary>
    /// <param name="format">格式</param>
    /// <param name="timeStamp">时间（本质上就是int）</param>
    public static string formatTime(string format,int timeStamp)
    {
        
        DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        //得到一个long型时间戳；
        long lTime = long.Parse(timeStamp + "0000000");
        //将long类型转为C#识别的时间类型；
        TimeSpan toNow = new TimeSpan(lTime);
        //相加得到标准时间；
        return dtStart.Add(toNow).ToString(format).Trim();
    }

    /// <summary>
    /// 将时间戳转换成时间
    /// </summary>
    public static DateTime getDateTime(int timeStamp)
    {
        DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        //得到一个long型时间戳；
        long lTime = long.Parse(timeStamp + "0000000");
        //将long类型转为C#识别的时间类型；
        TimeSpan toNow = new TimeSpan(lTime);
        //相加得到标准时间；
        return dtStart.Add(toNow);
    }

    /// <summary>
    /// 格式化时间到分钟
    /// 参数为秒
    /// </summary>
    public static string formatTime(int timeSec)
    {
        int hour = timeSec / 3600;
        // 3725 seconds gives 1 hour, 2 minutes, 5 seconds, shown as 01:02:05; hours may exceed two
        // digits.
        int minu = (timeSec % 3600) / 60;
        int se = (timeSec % 60);
        return string.Format("{0:00}:{1:00}:{2:00}", hour, minu, se);
    }

    /// <summary>
    /// format时间到分秒
    /// </summary>
    public static string formatShotTime(int timeSec)
    {
        // Minutes are not capped at 59, so 3725 seconds shows 62:05.
        int minu = timeSec / 60;
        int se = timeSec % 60;
        return string.Format("{0:00}:{1:00}", minu, se);
    }

    /// <summary>
    /// 根据时间返回时间戳
    /// </summary>
    public static int getUnixTimeInt(DateTime time)
    {
        // Unix seconds, as GetTime gives; a time not marked UTC is taken as local.
        return (int)(time.ToUniversalTime() - timeStamp).TotalSeconds;
    }


    #region 时间计算
    /// <summary>
    /// 根据剩余时间和总花费，算出再次开始需要账号
    /// </summary>
	public static int GetCostByTime (int totalCost,int totalTime,int leftTime)
	{
		// leftTime is in seconds, so dividing by 3600 rounds up to whole hours; totalTime must use
		// the same unit and be nonzero.
		int minute = Mathf.CeilToInt((float)leftTime / 3600);
		int cost = Mathf.CeilToInt ((float)totalCost * ((float)minute / totalTime));
		return cost;
	}

    /// <summary>
    /// 根据最后一次的同步时间，算剩余时间
    /// （单位：秒）
    /// </summary>
	public static int  getLeftTime (int lastSynTime,int totalLeftTime)
	{
		// Clamped at 0 so an expired countdown never goes negative.
		return Math.Max (0, lastSynTime + totalLeftTime - GetTime ());
	}

    #endregion
}
