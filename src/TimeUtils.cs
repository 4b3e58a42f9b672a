using System;
using System.Globalization;

public static class TimeUtils
{
    /// <summary>
    /// "hh:mm:ss" or "d.hh:mm:ss", whatever the device's culture.
    /// </summary>
    public static TimeSpan ParseInvariant(string text)
    {
        return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Hours, minutes and seconds, with hours past a day kept in the hours: 26:05:09.
    /// </summary>
    public static string GetFormatTimerTextHMS(TimeSpan time)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }
}
