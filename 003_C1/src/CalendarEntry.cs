/*
 * A plain holder for one calendar item's id, revision, status, start and recurrence data. It has
 * no behaviour, and every list starts empty so code that fills it can append without null checks.
 */
using System;
using System.Collections.Generic;

using C1.Schedule;

/// <summary>
/// Used for keeping recurrence information occured in Outlook's iCalendar.
/// </summary>
internal class CalendarEntry
{
	internal string uid = string.Empty;
	internal int revision;
	internal int status;
	internal DateTime startDate;
	internal List<RecurrenceRule> rules = new List<RecurrenceRule>();
	internal List<RecurrenceRule> exceptionRules = new List<RecurrenceRule>();
	internal List<DateTime> dates = new List<DateTime>();
	internal List<DateTime> exceptionDates = new List<DateTime>();
	internal List<TimePeriod> periods = new List<TimePeriod>();
	internal List<TimePeriod> exceptionPeriods = new List<TimePeriod>();

	public CalendarEntry()
	{
	}
}
