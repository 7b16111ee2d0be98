using System;
using SaveDataPacket;

/// <summary>
/// Extension helpers of the game: save dates, Chinese number and date text, config parsing.
/// </summary>
public static class ToolExent
{
    /// <summary>
    /// The calendar date of d (Day is the day of the month); ToDateTime gives it back.
    /// </summary>
    public static SaveTime SaveTimeParse(this DateTime d)
    {
        return new SaveTime { Year = d.Year, Month = d.Month, Day = d.Day };
    }

    /// <summary>
    /// Same conversion as SaveTimeParse.
    /// </summary>
    public static SaveTime toSaveTime(this DateTime d)
    {
        return SaveTimeParse(d);
    }

    /// <summary>
    /// A Day past the end of the month rolls over into the next month.
    /// </summary>
    public static DateTime ToDateTime(this SaveTime t)
    {
        return new DateTime(t.Year, t.Month, 1).AddDays(t.Day - 1);
    }

    /// <summary>
    /// Short date such as "2018/1/5"; 0 is the only format used.
    /// </summary>
    public static string ToString(this SaveTime t, int format)
    {
        return t.Year + "/" + t.Month + "/" + t.Day;
    }

    /// <summary>
    /// Date such as "2018年3月5日".
    /// </summary>
    public static string ToCnString(this DateTime d)
    {
        return d.Year + "年" + d.Month + "月" + d.Day + "日";
    }

    /// <summary>
    /// The value with a Chinese unit: 亿 from 1e8, 万 from 1e4, none below; format formats the
    /// number part.
    /// </summary>
    public static string ToUnitString(this double value, string format = "0.##")
    {
        if (Math.Abs(value) >= 100000000d)
            return (value / 100000000d).ToString(format) + "亿";
        if (Math.Abs(value) >= 10000d)
            return (value / 10000d).ToString(format) + "万";
        return value.ToString(format);
    }

    /// <summary>
    /// As for double, computed in float so the digits are the float's own.
    /// </summary>
    public static string ToUnitString(this float value, string format = "0.##")
    {
        if (Math.Abs(value) >= 100000000f)
            return (value / 100000000f).ToString(format) + "亿";
        if (Math.Abs(value) >= 10000f)
            return (value / 10000f).ToString(format) + "万";
        return value.ToString(format);
    }

    public static string ToUnitString(this long value, string format = "0.##")
    {
        return ToUnitString((double)value, format);
    }

    public static string ToUnitString(this int value, string format = "0.##")
    {
        return ToUnitString((double)value, format);
    }

    public static int StringToInt(this string str)
    {
        return MudTool.MyConvert.StringToInt(str);
    }

    public static float StringToFloat(this string str)
    {
        return MudTool.MyConvert.StringToFloat(str);
    }
}
