/*
 * Treats a long as seconds counted from the Unix epoch taken as local wall time, and converts
 * between that count, calendar fields and display strings. The calendar helpers add to or subtract
 * from localZeroTime, the epoch converted to local time once when the class is first used. Their
 * results therefore follow the machine's zone offset for that date. Other helpers, such as
 * TotalDays, Hours, Minutes and the Format methods, treat the long as a duration and use plain
 * arithmetic or TimeSpan.
 */
using System;

namespace Peldatia.Framework;

public static class DateTimeExtensions
{
    static readonly DateTime utcZeroTime = new DateTime(1970, 1, 1, 0, 0, 0, 0,  System.DateTimeKind.Utc);
    /// <summary>
    /// Its Ticks include the local offset on 1 January 1970. At UTC+8 it is 08:00 that day, so a
    /// local time of 08:00:10 that day converts to 10.
    /// </summary>
    static readonly  DateTime localZeroTime = utcZeroTime.ToLocalTime();

    public static long NowSeconds()
    {
        // Uses the local clock. When today's offset equals the 1970 offset, the result is the
        // ordinary Unix time.
        return (DateTime.Now.Ticks - localZeroTime.Ticks)  / TimeSpan.TicksPerSecond;
    }

    public static long GetTimeStamp(int year, int month, int day, int hour = 0, int minute = 0, int second = 0)
    {
        // The Utc kind does not affect Ticks, so the fields are taken as local wall time. At
        // UTC+8, (1970, 1, 1, 8) gives 0.
        DateTime localTime = new DateTime(year, month, day, hour, minute, second, 0, DateTimeKind.Utc);
        return (localTime.Ticks - localZeroTime.Ticks)  / TimeSpan.TicksPerSecond;
    }


    /// <summary>
    /// 将时间值转化成格式化的时间格式,TimeFormat.PATTERN = "yyyy-MM-dd HH:mm:ss"
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static string ToStringAsDateTime(this long seconds, string format = "yyyy-MM-dd HH:mm:ss")
    {
        // The inverse of NowSeconds: the seconds are added back to localZeroTime, giving a local
        // wall time that is then formatted.
        var totalTicks = seconds * TimeSpan.TicksPerSecond;
        return new DateTime(totalTicks + localZeroTime.Ticks).ToString(format);
    }
    
    /// <summary>
    /// 将时间值转化成长日期格式
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static string ToLongDateString(this long seconds)
    {
        var totalTicks = seconds * TimeSpan.TicksPerSecond;
        return new DateTime(totalTicks + localZeroTime.Ticks).ToLongDateString();
    }

    /// <summary>
    /// 将时间值转化换天数
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long TotalDays(this long seconds)
    {
        // Integer division truncates, so 86399 gives 0 and 86400 gives 1.
        return seconds / 86400;
    }

    /// <summary>
    /// 返回时间值所在时刻的秒数
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long SecondsOfDate(this long seconds)
    {
        // Returns the 0–59 seconds field of that moment, the same value Second and Seconds return.
        return (seconds.ToDateTime().Second);
    }


    /// <summary>
    /// 将时间的秒格式返回成天数
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long DaysOfDate(this long seconds)
    {
        return seconds / 86400;
    }

    /// <summary>
    /// 将时间的秒格式返回成小时数
    /// 例如输入 3600 就是1小时
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long HourOfDate(this long seconds)
    {
        return seconds / 3600;
    }

    /// <summary>
    /// 将时间值转化换小时
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long TotalHours(this long seconds)
    {
        return seconds / 3600;
    }

    /// <summary>
    /// 将时间值转化换小时(5小时10分 = 5)
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long Hours(this long seconds)
    {
        // The hours left after whole days: 18600 (5h 10m) gives 5, and 90000 gives 25 % 24 = 1.
        return ((seconds / 3600) % 24);
    }

    public static int Year(this long seconds)
    {
        return seconds.ToDateTime().Year;
    }

    public static int Month(this long seconds)
    {
        return seconds.ToDateTime().Month;
    }

    public static int Day(this long seconds)
    {
        return seconds.ToDateTime().Day;
    }

    public static int Hour(this long seconds)
    {
        return seconds.ToDateTime().Hour;
    }

    public static long TotalMonth(this long seconds)
    {
        // The month of the year, 1–12, the same as Month.
        return seconds.ToDateTime().Month;
    }

    /// <summary>
    /// 将时间值转化换分钟
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long TotalMinutes(this long seconds)
    {
        return seconds / 60;
    }

    public static int Minute(this long seconds)
    {
        return seconds.ToDateTime().Minute;
    }

    public static long Minutes(this long seconds)
    {
        // The minutes left after whole hours: 3725 gives 62 % 60 = 2.
        return ((seconds / 60) % 60);
    }

    public static int Seconds(this long seconds)
    {
        return seconds.ToDateTime().Second;
    }

    public static int Second(this long seconds)
    {
        return seconds.ToDateTime().Second;
    }


    /// <summary>
    /// 给某个时间值添加几个年  
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long AddYears(this long seconds, int years)
    {
        // A zero shift returns the input without the round trip. DateTime.AddYears clamps 29
        // February to 28 February in a non-leap year.
        if (years == 0)
            return seconds;

        return (seconds.ToDateTime().AddYears(years).Ticks - localZeroTime.Ticks) / TimeSpan.TicksPerSecond;
    }


    /// <summary>
    /// 给某个时间值添加几个月  
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long AddMonths(this long seconds, int months)
    {
        if (months == 0)
            return seconds;

        return (seconds.ToDateTime().AddMonths(months).Ticks - localZeroTime.Ticks) / TimeSpan.TicksPerSecond;
    }

    /// <summary>
    /// 给某个时间值添加几个天  
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long AddDays(this long seconds, int days)
    {
        if (days == 0)
            return seconds;

        return (seconds.ToDateTime().AddDays(days).Ticks - localZeroTime.Ticks) / TimeSpan.TicksPerSecond;
    }

    /// <summary>
    /// 给某个时间值添加几个小时
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long AddHours(this long seconds, int hours)
    {
        // The long literal keeps the product in 64 bits, so a large hour count does not overflow
        // int.
        return seconds + hours * 3600L;
    }

    /// <summary>
    /// 给某个时间值添加几个分钟
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static long AddMinutes(this long seconds, int minutes)
    {
        return seconds + minutes * 60L;
    }

    /// <summary>
    /// 获取传入的时间的下一个星期几的秒数
    /// </summary>
    /// <param name="now"></param>
    /// <param name="weekday">星期几1~7 表示周一到周日</param>
    /// <param name="includeToday"></param>
    /// <returns></returns>
    public static long NextOfWeekDay(this long now, int weekday, bool includeToday)
    {
        // Days run 1 (Monday) to 7 (Sunday), the same scale DayOfWeek returns. On a Wednesday (3),
        // asking for Monday gives −2 + 7 = 5 days ahead; asking for Wednesday with includeToday
        // false gives 7. The result is midnight of that day.
        int days = weekday - now.DayOfWeek();
        if (days < 0 || (days == 0 && !includeToday))
        {
            days += 7;
        }

        return now.AddDays(days).SecondsOfDay();
    }

    /// <summary>
    /// 传进来的是秒
    /// 返回的是星期几 
    /// 返回 1  与 Week 一致
    /// </summary>
    /// <param name="now">Seconds.</param>
    public static int DayOfWeek(this long now)
    {
        // System.DayOfWeek counts Sunday as 0, and WeekDay maps that to 7.
        return ((int)now.ToDateTime().DayOfWeek).WeekDay();
    }

    /// <summary>
    /// 传进来的是秒，返回的是这个日子在一年中的位置 
    /// </summary>
    /// <param name="now">Seconds.</param>
    public static int DayOfYear(this long now)
    {
        return now.ToDateTime().DayOfYear;
    }

    /// <summary>
    /// System.DayOfWeek 转游戏历程   返回大于1 小于 7 
    /// </summary>
    /// <returns>The of day.</returns>
    /// <param name="value">Value.</param>
    public static int WeekDay(this int value)
    {
        if (value == 0)
        {
            return 7;
        }
        return value;
    }

    
    public static string Format(
        this long second)
    {
        // TimeSpan's default format, so 90061 gives "1.01:01:01".
        return TimeSpan.FromSeconds(second).ToString();
    }
    
    public static string FormatNum(
        this long second)
    {
        // 90061 gives "01d 01h 01m 01s"; the days are shown with at least two digits.
        return TimeSpan.FromSeconds(second).ToString(@"dd\d\ hh\h\ mm\m\ ss\s");
    }
    
    /// <summary>
    /// Splits a duration into whole days and the hour, minute and second parts left over.
    /// </summary>
    public static (long d, long h, long m, long s) GetDHMSFormat(this long second)
    {
        // 90061 splits into (1, 1, 1, 1): 1 day, then 25 hours % 24 = 1, then 1501 minutes % 60 =
        // 1, then 1 second.
        return (second.TotalDays(), second.Hours(), second.Minutes(), second % 60);
    }

    public static string FormatNumCustom(this long second, string dayLang, string hourLang, string minuteLang, string secondLang)
    {
        // Zero parts are left out. Days and hours carry a trailing space and seconds a leading
        // one, so 90061 gives "1d 1h 1m 1s" and 0 gives an empty string.
        var (d, h, m, s) = second.GetDHMSFormat();
        var ex1 = d > 0 ? $"{d}{dayLang} " : "";
        var ex2 = h > 0 ? $"{h}{hourLang} " : "";
        var ex3 = m > 0 ? $"{m}{minuteLang}" : "";
        var ex4 = s > 0 ? $" {s}{secondLang}" : "";

        return ex1 + ex2 + ex3 + ex4;
    }

    public static string FormatNumCustomNullable(this long second, string dayLang, string hourLang, string minuteLang, string secondLang)
    {
        // Differs only in spacing: the days take a leading space and the hours no trailing one, so
        // 90061 gives " 1d 1h1m 1s".
        var (d, h, m, s) = second.GetDHMSFormat();
        var ex1 = d > 0 ? $" {d}{dayLang} " : "";
        var ex2 = h > 0 ? $"{h}{hourLang}" : "";
        var ex3 = m > 0 ? $"{m}{minuteLang}" : "";
        var ex4 = s > 0 ? $" {s}{secondLang}" : "";

        return ex1 + ex2 + ex3 + ex4;
    }

    public static string FormatNumM(
        this long second)
    {
        return TimeSpan.FromSeconds(second).ToString(@"dd\d\ hh\h\ mm\m\ ss\s");
    }
    
    public static string FormatNumHM(
        this long second)
    {
        // Whole days are dropped: 90061 gives "01h 01m".
        return TimeSpan.FromSeconds(second).ToString(@"hh\h\ mm\m");
    }
    public static string FormatNumMMString(
        this long second)
    {
        // Hours are dropped: 3661 gives "01: 01".
        return TimeSpan.FromSeconds(second).ToString(@"mm\:\ ss");
    }

    /// <summary>
    /// 当前时间和结束时间的天数差
    /// </summary>
    /// <returns></returns>
    public static int GapDays(long from, long to)
    {
        // Days already truncates to whole days, so a gap of 36 hours gives 1; for a gap that is
        // not negative, adding 0.5 and casting keeps that number.
        return (int)((to.ToDateTime() - from.ToDateTime()).Days + 0.5f);
    }

    /// <summary>
    /// 返回距离当前日期最近的上一个星期几的秒数
    /// </summary>
    /// <returns></returns>
    public static long LastOfWeekDay(this long now, int weekday, bool includeToday)
    {
        // The mirror of NextOfWeekDay. On a Wednesday, asking for Friday gives 2, which moves back
        // to −5, the Friday before, at midnight.
        int days = weekday - now.DayOfWeek();
        if (days > 0 || (days == 0 && !includeToday))
        {
            days -= 7;
        }

        return now.AddDays(days).SecondsOfDay();
    }

    /// <summary>
    /// 传进来的是秒
    /// 返回的是当天的时间  格式为: yyyy-MM-dd  00:00:00
    /// </summary>
    /// <param name="now">Seconds.</param>
    public static long SecondsOfDay(this long now)
    {
        // The start of the local day that contains the moment. At UTC+0, 90061 gives 86400.
        DateTime date = now.ToDateTime();
        return (date.Date.Ticks -
                localZeroTime.Ticks) / TimeSpan.TicksPerSecond;
    }

    public static long RemainSecondsOfDay(this long now)
    {
        // Seconds until the next midnight. At UTC+0, 90061 gives 172800 − 90061 = 82739.
        return (now.SecondsOfDay() + 86400) - now;
    }

    static DateTime ToDateTime(this long self)
    {
        // The result has kind Unspecified but already holds local wall time. ToLocalTime on it
        // would therefore treat it as UTC and shift it a second time.
        var val = self * TimeSpan.TicksPerSecond + localZeroTime.Ticks;
        return new DateTime(val);
    }

    public static DateTime GMTtoDateTime(string  gmt)
    {
        // DateTime.Parse turns a string that names GMT into local time with kind Local, returns a
        // zoneless string as Unspecified, and throws FormatException on text it cannot parse.
        DateTime dt = DateTime.Parse(gmt, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
        return dt;
    }


}
