using System;
using System.Globalization;
using C1.GanttView;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The first month of the fiscal year.
    /// </summary>
    public enum FirstMonthOfFY
    {
        January = 1, February, March, April, May, June, July, August, September, October, November, December
    }

    /// <summary>
    /// The formats the calendar parts of the view show dates with.
    /// </summary>
    public class CalendarDisplay
    {
        public string StatusFormatString { get; set; } = "d";
    }

    /// <summary>
    /// The calendar settings of a project: working days and hours, the default calendar and its
    /// exceptions, the culture, and the working-time arithmetic the scheduling uses.
    /// </summary>
    public class ScheduleSettings
    {
        private int _cultureCode;
        private CultureInfo _culture = CultureInfo.CurrentCulture;

        public ScheduleSettings()
        {
            DefaultWorkWeek = new BaseWorkWeek();
            DefaultWorkingTimes = new WorkingTimes();
            DefaultWorkingTimes.SetDefault();
            for (int d = 0; d < 7; d++)
            {
                if (d >= 1 && d <= 5)
                    DefaultWorkingTimes.CopyTo(DefaultWorkWeek.GetTimes(d));
                else
                    DefaultWorkWeek.GetTimes(d).DayTimesKind = DayTimesKind.NonworkingTime;
            }
            CustomCalendars = new CustomCalendarCollection();
            CalendarExceptions = new C1.GanttView.CalendarExceptionCollection();
            CalendarDisplay = new CalendarDisplay();
        }

        public string GridDateFormat { get; set; } = "";
        public string ChartDateFormat { get; set; } = "";
        public FirstMonthOfFY FirstMonthOfFY { get; set; } = FirstMonthOfFY.January;
        public bool UseStartingYearForFY { get; set; }
        public BaseWorkWeek DefaultWorkWeek { get; private set; }
        public bool UserCultureOverride { get; set; } = true;
        public CustomCalendarCollection CustomCalendars { get; private set; }
        public C1.GanttView.CalendarExceptionCollection CalendarExceptions { get; private set; }
        public WeekDays DefaultDaysOff { get; set; } = WeekDays.Weekends;
        public int DaysPerMonth { get; set; } = 20;
        public WorkingTimes DefaultWorkingTimes { get; private set; }
        public DayofWeek FirstDayOfWeek { get; set; } = DayofWeek.Default;
        public double HoursPerDay { get; set; } = 8.0;
        public double HoursPerWeek { get; set; } = 40.0;
        public CalendarDisplay CalendarDisplay { get; private set; }

        /// <summary>
        /// Gets or sets the culture id; 0 is the current culture.
        /// </summary>
        public int CultureCode
        {
            get { return _cultureCode; }
            set
            {
                _cultureCode = value;
                _culture = value == 0 ? CultureInfo.CurrentCulture : new CultureInfo(value, UserCultureOverride);
            }
        }

        public CultureInfo CultureInfo
        {
            get { return _culture; }
        }

        /// <summary>
        /// Gets the format of the dates the view shows: the grid date format, else the culture's
        /// short date and time.
        /// </summary>
        public string GetDateTimeFormat()
        {
            return string.IsNullOrEmpty(GridDateFormat) ? "g" : GridDateFormat;
        }

        /// <summary>
        /// Gets whether no working time lies between <paramref name="start"/> and <paramref name="end"/>.
        /// </summary>
        public bool IsNonworking(DateTime start, DateTime end)
        {
            return !IsAnyWorkTimeInInterval(start, end);
        }

        /// <summary>
        /// Gets whether some working time lies between <paramref name="start"/> and <paramref name="end"/>.
        /// </summary>
        public bool IsAnyWorkTimeInInterval(DateTime start, DateTime end)
        {
            for (var d = start.Date; d < end || d == start.Date; d = d.AddDays(1))
                if (!IsNonworking(d, (C1.GanttView.CustomCalendar)null))
                    return true;
            return false;
        }

        /// <summary>
        /// Gets whether <paramref name="date"/> is a nonworking day in <paramref name="calendar"/>
        /// (or in the default calendar when it is null).
        /// </summary>
        public bool IsNonworking(DateTime date, C1.GanttView.CustomCalendar calendar = null)
        {
            if (calendar != null)
            {
                foreach (var ex in calendar.CalendarExceptions)
                    if (ex.Contains(date))
                        return !ex.Workday;
                foreach (var week in calendar.WorkWeeks)
                    if (date.Date >= week.StartDate.Date && date.Date <= week.FinishDate.Date)
                        return week.GetTimes((int)date.DayOfWeek).DayTimesKind == DayTimesKind.NonworkingTime;
                if (!calendar.HonorDefaultExceptions)
                    return (DefaultDaysOff & (WeekDays)(1 << (int)date.DayOfWeek)) != 0;
            }
            foreach (var ex in CalendarExceptions)
                if (ex.Contains(date))
                    return !ex.Workday;
            return (DefaultDaysOff & (WeekDays)(1 << (int)date.DayOfWeek)) != 0;
        }

        /// <summary>
        /// Gets whether a task may start on <paramref name="start"/>: true when it is a working
        /// day, that is when the next working day (<paramref name="nextStart"/>) is the same day.
        /// </summary>
        public bool IsWorkStartDay(DateTime start, DateTime nextStart)
        {
            return start.Date == nextStart.Date && !IsNonworking(start);
        }

        /// <summary>
        /// Gets the first working day on or after <paramref name="date"/>.
        /// </summary>
        public DateTime NextWorkingDay(DateTime date, C1.GanttView.CustomCalendar calendar = null)
        {
            var d = date;
            for (int i = 0; i < 3660 && IsNonworking(d, calendar); i++)
                d = d.Date.AddDays(1);
            return d;
        }

        /// <summary>
        /// Counts the working days from <paramref name="start"/> to <paramref name="finish"/>.
        /// </summary>
        public double WorkingDays(DateTime start, DateTime finish, C1.GanttView.CustomCalendar calendar = null)
        {
            double days = 0;
            for (var d = start; d < finish; d = d.Date.AddDays(1))
            {
                var end = d.Date.AddDays(1) < finish ? d.Date.AddDays(1) : finish;
                if (!IsNonworking(d, calendar))
                    days += (end - d).TotalDays;
            }
            return days;
        }

        /// <summary>
        /// Adds working days to <paramref name="start"/>, skipping nonworking days.
        /// </summary>
        public DateTime AddWorkingDays(DateTime start, double days, C1.GanttView.CustomCalendar calendar = null)
        {
            var d = start;
            int step = days >= 0 ? 1 : -1;
            double left = Math.Abs(days);
            while (left > 0)
            {
                if (step < 0)
                {
                    d = d.AddDays(-Math.Min(1, left));
                    if (!IsNonworking(d, calendar))
                        left -= 1;
                    continue;
                }
                if (!IsNonworking(d, calendar))
                {
                    double take = Math.Min(left, 1);
                    d = d.AddDays(take);
                    left -= take;
                }
                else
                    d = d.Date.AddDays(1);
            }
            return d;
        }

        /// <summary>
        /// Gets a duration's length in working days.
        /// </summary>
        public double ToDays(double duration, DurationUnits units)
        {
            switch (units)
            {
                case DurationUnits.Minutes: return duration / 60.0 / HoursPerDay;
                case DurationUnits.Hours: return duration / HoursPerDay;
                case DurationUnits.Weeks: return duration * HoursPerWeek / HoursPerDay;
                case DurationUnits.Months: return duration * DaysPerMonth;
                default: return duration;
            }
        }

        /// <summary>
        /// Converts working days into a duration in <paramref name="units"/>.
        /// </summary>
        public double FromDays(double days, DurationUnits units)
        {
            switch (units)
            {
                case DurationUnits.Minutes: return days * HoursPerDay * 60.0;
                case DurationUnits.Hours: return days * HoursPerDay;
                case DurationUnits.Weeks: return days * HoursPerDay / HoursPerWeek;
                case DurationUnits.Months: return days / DaysPerMonth;
                default: return days;
            }
        }
    }
}
