using System;
using System.Globalization;
using Microsoft.VisualBasic;

/// <summary>
/// The date functions of the script language, handed on to the Visual Basic runtime and run under the report's
/// culture.
/// </summary>
internal static class DateFunctions
{
    /// <summary>The first day of a week (the values of vbUseSystemDayOfWeek, vbSunday ... vbSaturday).</summary>
    internal enum DateInterval
    {
        System = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7,
    }

    /// <summary>The first week of a year (the values of vbUseSystem, vbFirstJan1, vbFirstFourDays, vbFirstFullWeek).</summary>
    internal enum FirstWeekOfYear
    {
        System = 0,
        /// <summary>The week of January 1.</summary>
        Year = 1,
        FirstFourDays = 2,
        FirstFullWeek = 3,
    }

    public static DateTime _DateAdd(string interval, double number, object date, CultureInfo culture)
    {
        return VisualBasicFormat.InCulture(culture, () => DateAndTime.DateAdd(interval, number, date));
    }

    public static long _DateDiff(string interval, object date1, object date2, CultureInfo culture, DateInterval firstDay, FirstWeekOfYear firstWeek)
    {
        return VisualBasicFormat.InCulture(culture, () => DateAndTime.DateDiff(interval, date1, date2, (FirstDayOfWeek)firstDay, (Microsoft.VisualBasic.FirstWeekOfYear)firstWeek));
    }

    public static int _DatePart(string interval, object date, CultureInfo culture, DateInterval firstDay, FirstWeekOfYear firstWeek)
    {
        return VisualBasicFormat.InCulture(culture, () => DateAndTime.DatePart(interval, date, (FirstDayOfWeek)firstDay, (Microsoft.VisualBasic.FirstWeekOfYear)firstWeek));
    }

    public static DateTime _TimeSerial(int hour, int minute, int second)
    {
        return DateAndTime.TimeSerial(hour, minute, second);
    }

    public static DateTime _TimeValue(string time, CultureInfo culture)
    {
        return VisualBasicFormat.InCulture(culture, () => DateAndTime.TimeValue(time));
    }

    public static int _Weekday(DateTime date, CultureInfo culture, DateInterval firstDay)
    {
        return VisualBasicFormat.InCulture(culture, () => DateAndTime.Weekday(date, (FirstDayOfWeek)firstDay));
    }

    public static string _WeekdayName(int weekday, CultureInfo culture, bool abbreviate, DateInterval firstDay)
    {
        return VisualBasicFormat.InCulture(culture, () => DateAndTime.WeekdayName(weekday, abbreviate, (FirstDayOfWeek)firstDay));
    }
}
