/*
 * Turns period text into start and end times. Parse splits one item on '/', reading the left side
 * as a date-time and the right side as an end date-time or a duration. ParseList applies Parse to
 * each item of a comma-separated list.
 */
using System;
using System.Collections.Generic;
using C1.Schedule;

/// <summary>
/// Used for keeping period start and end data.
/// </summary>
internal class TimePeriod
{
	private DateTime start = DateTime.MinValue;
	private DateTime end = DateTime.MinValue;

	public DateTime Start
	{
		get
		{
			return start;
		}
	}

	public DateTime End
	{
		get
		{
			return end;
		}
	}

	private TimePeriod()
	{
	}

	internal static TimePeriod Parse(string s, string tzid)
	{
		TimePeriod period = new TimePeriod();
		string[] parts = s.Split(new char[] { '/' });
		if (!CalendarFormat.TryParseDateTime(parts[0], tzid, out period.start))
		{
			return null;
		}
		// The right side is tried as a date-time first. Only when that fails is it read as a
		// duration and added to the start.
		if (!CalendarFormat.TryParseDateTime(parts[1], tzid, out period.end))
		{
			TimeSpan duration;
			if (!CalendarFormat.TryParseDuration(parts[1], out duration))
			{
				return null;
			}
			period.end = period.start.Add(duration);
		}
		return period;
	}

	internal static bool ParseList(string text, List<TimePeriod> periods, string tzid)
	{
		bool result = true;
		string[] items = text.Split(new char[] { ',' });
		int index = 0;
		while (index < items.Length)
		{
			string item = items[index];
			// Items without '/' count as failures without calling Parse, which reads parts[1]
			// unconditionally.
			TimePeriod period = item.IndexOf('/') < 0 ? null : TimePeriod.Parse(item, tzid);
			if (period != null)
			{
				periods.Add(period);
			}
			else
			{
				// A bad item makes the result false but does not stop the loop, so later good
				// periods are still added.
				result = false;
			}
			index++;
		}
		return result;
	}
}
