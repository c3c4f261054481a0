using System;

namespace C1.Schedule
{
	/// <summary>
	/// One recurrence rule as an iCalendar RRULE gives it (also the rules of time zone periods).
	/// </summary>
	internal class RecurrenceRule
	{
		/// <summary>The frequency of the rule.</summary>
		internal RecurrenceTypeEnum type = RecurrenceTypeEnum.Weekly;
		/// <summary>The interval between occurrences.</summary>
		internal int interval = 1;
		/// <summary>The first day of week.</summary>
		internal DayOfWeek weekStart = DayOfWeek.Monday;
		/// <summary>The number of occurrences; 0 for none given.</summary>
		internal int count;
		/// <summary>The week of month of Nth-day rules.</summary>
		internal WeekOfMonthEnum weekOfMonth = WeekOfMonthEnum.First;
		/// <summary>The days of week of the rule.</summary>
		internal WeekDaysEnum weekDays;
		/// <summary>The day of month; 0 for none given.</summary>
		internal int dayOfMonth;
		/// <summary>The month; 0 for none given.</summary>
		internal int month;
		/// <summary>The time of day of the occurrences.</summary>
		internal DateTime timeOfDay;
		/// <summary>The first date the rule applies to.</summary>
		internal DateTime dateBeginning = DateTime.MinValue;
		/// <summary>The last date the rule applies to; MaxValue for none.</summary>
		internal DateTime dateEnd = DateTime.MaxValue;

		internal RecurrenceRule()
		{
		}

		internal RecurrenceRule(RecurrenceRule rule)
		{
			type = rule.type;
			interval = rule.interval;
			weekStart = rule.weekStart;
			count = rule.count;
			weekOfMonth = rule.weekOfMonth;
			weekDays = rule.weekDays;
			dayOfMonth = rule.dayOfMonth;
			month = rule.month;
			timeOfDay = rule.timeOfDay;
			dateBeginning = rule.dateBeginning;
			dateEnd = rule.dateEnd;
		}

		/// <summary>Gets whether the rule has no end date.</summary>
		internal bool noEnd
		{
			get { return dateEnd == DateTime.MaxValue; }
		}

		/// <summary>
		/// Returns whether the rule gives an occurrence on the date (the interval is not applied).
		/// </summary>
		internal bool Contains(DateTime date, CalendarInfo info)
		{
			date = date.Date;
			if (date < dateBeginning.Date || (!noEnd && date > dateEnd))
				return false;
			switch (type)
			{
				case RecurrenceTypeEnum.Daily:
					return true;
				case RecurrenceTypeEnum.Workdays:
					return info.WorkDays.Contains(date.DayOfWeek);
				case RecurrenceTypeEnum.Weekly:
					return (weekDays & RecurrenceRuleCodec.ToWeekDaysEnum(date.DayOfWeek)) != 0;
				case RecurrenceTypeEnum.Monthly:
					return date.Day == dayOfMonth;
				case RecurrenceTypeEnum.MonthlyNth:
					return IsNthDay(date, weekOfMonth, weekDays);
				case RecurrenceTypeEnum.Yearly:
					return date.Month == month && date.Day == dayOfMonth;
				case RecurrenceTypeEnum.YearlyNth:
					return date.Month == month && IsNthDay(date, weekOfMonth, weekDays);
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns whether the date is one of the days of <paramref name="days"/> in the given week
		/// of its month, e.g. the second Tuesday or the last Sunday.
		/// </summary>
		internal static bool IsNthDay(DateTime date, WeekOfMonthEnum week, WeekDaysEnum days)
		{
			if ((days & RecurrenceRuleCodec.ToWeekDaysEnum(date.DayOfWeek)) == 0)
				return false;
			if (week == WeekOfMonthEnum.Last)
				return date.AddDays(7).Month != date.Month;
			return (date.Day - 1) / 7 + 1 == (int)week;
		}
	}
}
