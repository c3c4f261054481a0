using System;
using System.Collections.ObjectModel;
using C1.WPF.GanttView;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The kinds of a day's working times.
    /// </summary>
    public enum DayTimesKind
    {
        UseDefaultTimes,
        NonworkingTime,
        SpecificTimes
    }

    /// <summary>
    /// How a recurring calendar exception ends.
    /// </summary>
    public enum ExceptionLimitedBy
    {
        FinishDate,
        NumberOfOccurrences
    }

    /// <summary>
    /// Days of the week as flags.
    /// </summary>
    [Flags]
    public enum WeekDays
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        Weekends = Sunday | Saturday,
        WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday
    }

    /// <summary>
    /// The first day of the week; Default takes it from the culture.
    /// </summary>
    public enum DayofWeek
    {
        Default = -1,
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }

    /// <summary>
    /// One working interval of a day (only the time of day of From and To counts).
    /// </summary>
    public class WorkingInterval
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }

        /// <summary>
        /// Gets whether the interval holds no time.
        /// </summary>
        public bool Empty
        {
            get { return To.TimeOfDay <= From.TimeOfDay; }
        }

        public TimeSpan Length
        {
            get { return Empty ? TimeSpan.Zero : To.TimeOfDay - From.TimeOfDay; }
        }

        /// <summary>
        /// Copies this interval into <paramref name="target"/>.
        /// </summary>
        public void Copy(WorkingInterval target)
        {
            target.From = From;
            target.To = To;
        }
    }

    /// <summary>
    /// Up to five working intervals of a day.
    /// </summary>
    public class WorkingTimes
    {
        public WorkingTimes()
        {
            Interval_1 = new WorkingInterval();
            Interval_2 = new WorkingInterval();
            Interval_3 = new WorkingInterval();
            Interval_4 = new WorkingInterval();
            Interval_5 = new WorkingInterval();
        }

        public WorkingInterval Interval_1 { get; private set; }
        public WorkingInterval Interval_2 { get; private set; }
        public WorkingInterval Interval_3 { get; private set; }
        public WorkingInterval Interval_4 { get; private set; }
        public WorkingInterval Interval_5 { get; private set; }

        public WorkingInterval[] Intervals
        {
            get { return new[] { Interval_1, Interval_2, Interval_3, Interval_4, Interval_5 }; }
        }

        /// <summary>
        /// Gets the working hours of the day.
        /// </summary>
        public double WorkingHours
        {
            get
            {
                double hours = 0;
                foreach (var i in Intervals)
                    hours += i.Length.TotalHours;
                return hours;
            }
        }

        /// <summary>
        /// Copies the intervals into <paramref name="target"/>.
        /// </summary>
        public virtual void CopyTo(WorkingTimes target)
        {
            for (int i = 0; i < 5; i++)
                Intervals[i].Copy(target.Intervals[i]);
        }

        /// <summary>
        /// Sets the standard day: 8:00-12:00 and 13:00-17:00.
        /// </summary>
        public void SetDefault()
        {
            Interval_1.From = new DateTime(1, 1, 1, 8, 0, 0);
            Interval_1.To = new DateTime(1, 1, 1, 12, 0, 0);
            Interval_2.From = new DateTime(1, 1, 1, 13, 0, 0);
            Interval_2.To = new DateTime(1, 1, 1, 17, 0, 0);
        }
    }

    /// <summary>
    /// Base of the work weeks: the working times of each day of the week.
    /// </summary>
    public class BaseWorkWeek
    {
        public BaseWorkWeek()
        {
            SundayTimes = new C1.GanttView.DayWorkingTimes();
            MondayTimes = new C1.GanttView.DayWorkingTimes();
            TuesdayTimes = new C1.GanttView.DayWorkingTimes();
            WednesdayTimes = new C1.GanttView.DayWorkingTimes();
            ThursdayTimes = new C1.GanttView.DayWorkingTimes();
            FridayTimes = new C1.GanttView.DayWorkingTimes();
            SaturdayTimes = new C1.GanttView.DayWorkingTimes();
        }

        public C1.GanttView.DayWorkingTimes SundayTimes { get; private set; }
        public C1.GanttView.DayWorkingTimes MondayTimes { get; private set; }
        public C1.GanttView.DayWorkingTimes TuesdayTimes { get; private set; }
        public C1.GanttView.DayWorkingTimes WednesdayTimes { get; private set; }
        public C1.GanttView.DayWorkingTimes ThursdayTimes { get; private set; }
        public C1.GanttView.DayWorkingTimes FridayTimes { get; private set; }
        public C1.GanttView.DayWorkingTimes SaturdayTimes { get; private set; }

        /// <summary>
        /// Gets the times of a day of the week (0 = Sunday).
        /// </summary>
        public C1.GanttView.DayWorkingTimes GetTimes(int dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case 0: return SundayTimes;
                case 1: return MondayTimes;
                case 2: return TuesdayTimes;
                case 3: return WednesdayTimes;
                case 4: return ThursdayTimes;
                case 5: return FridayTimes;
                default: return SaturdayTimes;
            }
        }

        public void CopyTo(BaseWorkWeek target)
        {
            for (int d = 0; d < 7; d++)
                GetTimes(d).CopyTo(target.GetTimes(d));
        }

        /// <summary>
        /// Gets or sets the dates the week applies to.
        /// </summary>
        public WorkWeekSchedule Schedule { get; private set; } = new WorkWeekSchedule();

        public void SetSchedule(WorkWeekSchedule schedule)
        {
            Schedule = schedule.Clone();
        }

        /// <summary>
        /// Copies the dates the week applies to into <paramref name="target"/>.
        /// </summary>
        public void CopyScheduleTo(C1.GanttView.WorkWeek target)
        {
            target.StartDate = Schedule.StartDate;
            target.FinishDate = Schedule.FinishDate;
        }
    }

    /// <summary>
    /// The dates a work week applies to.
    /// </summary>
    public class WorkWeekSchedule
    {
        public DateTime StartDate { get; set; } = DateTime.Today;
        public DateTime FinishDate { get; set; } = DateTime.Today;

        public WorkWeekSchedule Clone()
        {
            return (WorkWeekSchedule)MemberwiseClone();
        }
    }

    /// <summary>
    /// A day of the week and its working times, as the calendar dialog lists them.
    /// </summary>
    internal class DayWorkingTimesItem
    {
        public string Name { get; set; }
        public C1.GanttView.DayWorkingTimes Value { get; set; }
    }

    /// <summary>
    /// The default calendar of the view as the calendar dialog edits it: its first work week is
    /// the view's default week, its exceptions the view's calendar exceptions.
    /// </summary>
    internal class DefaultCalendar : C1.GanttView.CustomCalendar
    {
        public DefaultCalendar(C1GanttView view)
        {
            Name = "Standard";
            var week = new C1.GanttView.WorkWeek { Name = "[Default]" };
            view.DefaultWorkWeek.CopyTo(week);
            WorkWeeks.Add(week);
            foreach (var e in view.CalendarExceptions)
                CalendarExceptions.Add(e.Clone());
        }
    }

    /// <summary>
    /// The calendars of the view as the calendar dialog reads and writes them.
    /// </summary>
    internal class CalendarSource
    {
        internal readonly C1.GanttView.WorkWeek _defaultWorkWeek = new C1.GanttView.WorkWeek();

        public CalendarSource(C1GanttView view)
        {
            view.DefaultWorkWeek.CopyTo(_defaultWorkWeek);
            _defaultWorkWeek.SetSchedule(view.DefaultWorkWeek.Schedule);
            CustomCalendars = new CustomCalendarCollection();
            foreach (var c in view.CustomCalendars)
                CustomCalendars.Add(c);
            Exceptions = new C1.GanttView.CalendarExceptionCollection();
            foreach (var e in view.CalendarExceptions)
                Exceptions.Add(e);
        }

        public CustomCalendarCollection CustomCalendars { get; private set; }
        public C1.GanttView.CalendarExceptionCollection Exceptions { get; private set; }

        /// <summary>
        /// Writes the default week, the exceptions and the calendars into the view's settings.
        /// </summary>
        internal void ApplyTo(ScheduleSettings settings)
        {
            _defaultWorkWeek.CopyTo(settings.DefaultWorkWeek);
            settings.DefaultWorkWeek.SetSchedule(_defaultWorkWeek.Schedule);
            settings.CalendarExceptions.Clear();
            foreach (var e in Exceptions)
                settings.CalendarExceptions.Add(e);
            settings.CustomCalendars.Clear();
            foreach (var c in CustomCalendars)
                settings.CustomCalendars.Add(c);
        }
    }

    /// <summary>
    /// Applies the calendar dialog's calendars to the view, undoably.
    /// </summary>
    internal class CalendarSaveAction : C1.GanttView.GanttCommand
    {
        private readonly CalendarSource _old;
        private readonly CalendarSource _new;

        public CalendarSaveAction(C1GanttView view, CalendarSource oldSource, CalendarSource newSource) : base(view)
        {
            _old = oldSource;
            _new = newSource;
        }

        protected override void Do() { _new.ApplyTo(View.Schedule); View.Chart.DirtyDates.Clear(); }
        public override void Undo() { _old.ApplyTo(View.Schedule); View.Chart.DirtyDates.Clear(); }
        public override void Redo() { Do(); }
    }

    /// <summary>
    /// The custom calendars of a project.
    /// </summary>
    public class CustomCalendarCollection : Collection<C1.GanttView.CustomCalendar>
    {
        public C1.GanttView.CustomCalendar this[string name]
        {
            get
            {
                foreach (var c in this)
                    if (c.Name == name)
                        return c;
                return null;
            }
        }
    }

    /// <summary>
    /// Working-time lookups used by the calendar dialog.
    /// </summary>
    internal static class WorkingTimeHelper
    {
        public static C1.GanttView.DayWorkingTimes GetTimes(BaseWorkWeek week, int dayOfWeek)
        {
            return week.GetTimes(dayOfWeek);
        }

        public static WeekDays ToWeekDays(int dayOfWeek)
        {
            return (WeekDays)(1 << dayOfWeek);
        }

        public static bool HasRecurrence(RecurrencePattern pattern)
        {
            return pattern != null && pattern.Interval > 0 && pattern.DaysOfWeek != WeekDays.None;
        }
    }

    /// <summary>
    /// How a calendar exception repeats: every Interval weeks on DaysOfWeek.
    /// </summary>
    public class RecurrencePattern
    {
        public int Interval { get; set; }
        public WeekDays DaysOfWeek { get; set; }

        public RecurrencePattern Clone()
        {
            return (RecurrencePattern)MemberwiseClone();
        }
    }
}

namespace C1.GanttView
{
    /// <summary>
    /// The working times of one day of a work week.
    /// </summary>
    public class DayWorkingTimes : WorkingTimes
    {
        public DayTimesKind DayTimesKind { get; set; }

        /// <summary>
        /// Gets whether the day has working time.
        /// </summary>
        public bool IsWorkingTime()
        {
            return DayTimesKind != DayTimesKind.NonworkingTime && WorkingHours > 0;
        }

        public bool HasWorkingTime()
        {
            return IsWorkingTime();
        }

        public override void CopyTo(WorkingTimes target)
        {
            base.CopyTo(target);
            var day = target as DayWorkingTimes;
            if (day != null)
                day.DayTimesKind = DayTimesKind;
        }
    }

    /// <summary>
    /// A named work week valid from StartDate to FinishDate.
    /// </summary>
    public class WorkWeek : BaseWorkWeek
    {
        public string Name { get; set; }
        public DateTime StartDate { get; set; } = DateTime.Today;
        public DateTime FinishDate { get; set; } = DateTime.Today;

        public WorkWeek Clone()
        {
            var w = new WorkWeek { Name = Name, StartDate = StartDate, FinishDate = FinishDate };
            CopyTo(w);
            return w;
        }
    }

    /// <summary>
    /// A working or nonworking exception to a calendar.
    /// </summary>
    public class CalendarException : WorkingTimes
    {
        public string Name { get; set; }
        public DateTime StartDate { get; set; } = DateTime.Today;
        public DateTime FinishDate { get; set; } = DateTime.Today;
        public bool Workday { get; set; }
        public ExceptionLimitedBy LimitedBy { get; set; }
        public int NumberOfOccurrences { get; set; } = 1;
        public RecurrencePattern RecurrencePattern { get; set; } = new RecurrencePattern();

        /// <summary>
        /// Gets whether the exception covers <paramref name="date"/>.
        /// </summary>
        public bool Contains(DateTime date)
        {
            var finish = LimitedBy == ExceptionLimitedBy.NumberOfOccurrences ? StartDate.AddDays(NumberOfOccurrences - 1) : FinishDate;
            return date.Date >= StartDate.Date && date.Date <= finish.Date;
        }

        public CalendarException Clone()
        {
            var e = (CalendarException)MemberwiseClone();
            e.RecurrencePattern = RecurrencePattern.Clone();
            return e;
        }
    }

    /// <summary>
    /// Base of the named collections: finds a name that none of the items uses.
    /// </summary>
    public class NamedCollection<T> : Collection<T>
    {
        private readonly Func<T, string> _name;
        private readonly string _prefix;

        protected NamedCollection(Func<T, string> name, string prefix)
        {
            _name = name;
            _prefix = prefix;
        }

        public string GetUnusedName()
        {
            for (int n = Count + 1; ; n++)
            {
                string candidate = _prefix + n;
                bool used = false;
                foreach (var item in this)
                    if (_name(item) == candidate)
                        used = true;
                if (!used)
                    return candidate;
            }
        }
    }

    /// <summary>
    /// The work weeks of a calendar.
    /// </summary>
    public class WorkWeekCollection : NamedCollection<WorkWeek>
    {
        public WorkWeekCollection() : base(w => w.Name, "Work Week ") { }
    }

    /// <summary>
    /// The exceptions of a calendar.
    /// </summary>
    public class CalendarExceptionCollection : NamedCollection<CalendarException>
    {
        public CalendarExceptionCollection() : base(e => e.Name, "Exception ") { }

        /// <summary>Gets an unused name for an exception of the default calendar.</summary>
        public string GenDefCalExceptionName()
        {
            return GetUnusedName();
        }
    }

    /// <summary>
    /// A named calendar: work weeks and exceptions that tell working from nonworking time.
    /// </summary>
    public class CustomCalendar : ICloneable
    {
        public CustomCalendar()
        {
            WorkWeeks = new WorkWeekCollection();
            CalendarExceptions = new CalendarExceptionCollection();
        }

        public string Name { get; set; }
        public WorkWeekCollection WorkWeeks { get; private set; }
        public CalendarExceptionCollection CalendarExceptions { get; private set; }
        public bool HonorDefaultExceptions { get; set; } = true;

        public override string ToString()
        {
            return Name;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public CustomCalendar Clone()
        {
            var c = new CustomCalendar { Name = Name, HonorDefaultExceptions = HonorDefaultExceptions };
            foreach (var w in WorkWeeks)
                c.WorkWeeks.Add(w.Clone());
            foreach (var e in CalendarExceptions)
                c.CalendarExceptions.Add(e.Clone());
            return c;
        }
    }
}
