using System;
using System.Collections.Generic;
using System.Globalization;

namespace C1.Schedule
{
	/// <summary>
	/// Calendar settings of a storage: the range of dates it handles, the working days, the first
	/// day of week, the culture and the kind of the stored times.
	/// </summary>
	public class CalendarInfo
	{
		private DateTime _firstDate;
		private DateTime _lastDate;
		private readonly List<DayOfWeek> _workDays = new List<DayOfWeek>
		{
			DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday
		};
		private CultureInfo _cultureInfo = CultureInfo.CurrentCulture;
		private DateTimeKind _dateTimeKind = DateTimeKind.Local;
		private DayOfWeek? _weekStart;

		/// <summary>
		/// Initializes a new instance; the range covers ten years before and after the current year.
		/// </summary>
		public CalendarInfo()
		{
			int year = DateTime.Today.Year;
			_firstDate = new DateTime(year - 10, 1, 1);
			_lastDate = new DateTime(year + 10, 12, 31);
		}

		/// <summary>
		/// Gets the culture the calendars of the process use by default.
		/// </summary>
		public static CultureInfo Culture
		{
			get { return CultureInfo.CurrentCulture; }
		}

		/// <summary>
		/// Gets or sets the first date the storage handles.
		/// </summary>
		public DateTime FirstDate
		{
			get { return _firstDate; }
			set { _firstDate = value.Date; }
		}

		/// <summary>
		/// Gets or sets the last date the storage handles.
		/// </summary>
		public DateTime LastDate
		{
			get { return _lastDate; }
			set { _lastDate = value.Date; }
		}

		/// <summary>
		/// Gets the last moment of <see cref="LastDate"/>.
		/// </summary>
		public DateTime LastTime
		{
			get { return _lastDate.AddDays(1).AddTicks(-1); }
		}

		/// <summary>
		/// Gets the working days of the week.
		/// </summary>
		public List<DayOfWeek> WorkDays
		{
			get { return _workDays; }
		}

		/// <summary>
		/// Gets or sets the first day of week; by default that of <see cref="CultureInfo"/>.
		/// </summary>
		public DayOfWeek WeekStart
		{
			get { return _weekStart ?? _cultureInfo.DateTimeFormat.FirstDayOfWeek; }
			set { _weekStart = value; }
		}

		/// <summary>
		/// Gets or sets the culture of the calendar.
		/// </summary>
		public CultureInfo CultureInfo
		{
			get { return _cultureInfo; }
			set { _cultureInfo = value ?? CultureInfo.CurrentCulture; }
		}

		/// <summary>
		/// Gets or sets the kind of the times the bound data holds.
		/// </summary>
		public DateTimeKind DateTimeKind
		{
			get { return _dateTimeKind; }
			set { _dateTimeKind = value; }
		}
	}
}
