/*
 * Converts between RRULE text and the scheduling recurrence types. Parse splits the text on ';'
 * and then on '=', stores each recognised key in the fields of a fresh instance, and hands that
 * instance to CreateRules. CreateRules checks the combination with Validate and builds one or more
 * RecurrenceRule objects from it. The instance lives for one call, and its lists are drained with
 * RemoveAt while rules are built. WriteRule works the other way: it writes one RRULE line for a
 * RecurrencePattern, plus EXDATE and RDATE lines for its removed and changed occurrences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using C1.Schedule;

/// <summary>
/// Used for parsing and writing iCalendar RRULE strings.
/// </summary>
internal class RecurrenceRuleCodec
{
	/// <summary>
	/// These defaults stand in for absent keys. No FREQ gives Weekly and no INTERVAL gives 1. A
	/// count of 0 means no COUNT, and DateTime.MaxValue means no UNTIL.
	/// </summary>
	RecurrenceTypeEnum frequency = RecurrenceTypeEnum.Weekly;
	int interval = 1;
	int count = 0;
	DateTime until = DateTime.MaxValue;
	DayOfWeek weekStart = DayOfWeek.Monday;
	List<DateTime> times = new List<DateTime>();
	List<WeekdayOccurrence> weekDays = new List<WeekdayOccurrence>();
	List<int> monthDays = new List<int>();
	List<int> months = new List<int>();
	List<int> setPositions = new List<int>();

	private RecurrenceRuleCodec()
	{
	}

	/// <summary>
	/// Parses an iCalendar RRULE value.
	/// </summary>
	/// <param name="rrule">Input string to be parsed to appointment with recurrence rule.</param>
	/// <param name="recurrences">List to be filled with recurrence patterns as a result of parsing rrule.</param>
	/// <returns>True if rrule was parsed properly.</returns>
	internal static bool Parse(string rrule, List<RecurrenceRule> recurrences)
	{
		RecurrenceRuleCodec parser = new RecurrenceRuleCodec();
		// Keys are matched case-insensitively, and keys not listed below fall to the default case
		// and are ignored. Any value that fails to parse makes the whole call return false before
		// CreateRules runs.
		foreach (string pattern in rrule.Split(new char[] { ';' }))
		{
			string[] patternBits = pattern.Split(new char[] { '=' });
			switch (patternBits[0].ToUpper())
			{
				case "FREQ":
					switch (patternBits[1].ToUpper())
					{
						case "WEEKLY":
							parser.frequency = RecurrenceTypeEnum.Weekly;
							break;
						case "MONTHLY":
							parser.frequency = RecurrenceTypeEnum.Monthly;
							break;
						case "YEARLY":
							parser.frequency = RecurrenceTypeEnum.Yearly;
							break;
						case "DAILY":
							parser.frequency = RecurrenceTypeEnum.Daily;
							break;
						// Any frequency other than these four, such as HOURLY, rejects the rule.
						default:
							{
								return false;
							}
					}
					break;
				case "UNTIL":
					// UNTIL is parsed with an empty time-zone id.
					if (!CalendarFormat.TryParseDateTime(patternBits[1].ToUpper().Trim(), string.Empty, out parser.until))
					{
						return false;
					}
					break;
				case "COUNT":
					if (!int.TryParse(patternBits[1], out parser.count))
					{
						return false;
					}
					break;
				case "INTERVAL":
					if (!int.TryParse(patternBits[1], out parser.interval))
					{
						return false;
					}
					break;
				case "BYSECOND":
					string[] secondTexts = patternBits[1].Split(new char[] { ',' });
					int valueS = 0;
					List<int> valuesSecond = new List<int>();
					int secondIndex = 0;
					while (secondIndex < secondTexts.Length)
					{
						string v = secondTexts[secondIndex];
						// Each second must be 0 to 59. allowLast is false, so -1 is refused, and
						// one bad value rejects the whole rule.
						if (!TryParseNumber(v, 0, 59, false, out valueS))
						{
							return false;
						}
						valuesSecond.Add(valueS);
						secondIndex++;
					}
					if (valuesSecond.Count <= 0)
					{
						break;
					}
					int timesBeforeSeconds = parser.times.Count;
					int j = 0;
					while (j < timesBeforeSeconds)
					{
						int i = 0;
						while (i < valuesSecond.Count)
						{
							parser.times.Add(parser.times[j].AddSeconds(valuesSecond[i]));
							i++;
						}
						parser.times[j] = parser.times[j].AddSeconds(valuesSecond[0]);
						j++;
					}
					break;
				case "BYMINUTE":
					string[] minuteTexts = patternBits[1].Split(new char[] { ',' });
					int valueM = 0;
					List<int> valuesMinute = new List<int>();
					int minuteIndex = 0;
					while (minuteIndex < minuteTexts.Length)
					{
						string v = minuteTexts[minuteIndex];
						if (!TryParseNumber(v, 0, 59, false, out valueM))
						{
							return false;
						}
						valuesMinute.Add(valueM);
						minuteIndex++;
					}
					if (valuesMinute.Count <= 0)
					{
						break;
					}
					int timesBeforeMinutes = parser.times.Count;
					int k = 0;
					while (k < timesBeforeMinutes)
					{
						int i = 0;
						while (i < valuesMinute.Count)
						{
							parser.times.Add(parser.times[k].AddMinutes(valuesMinute[i]));
							i++;
						}
						parser.times[k] = parser.times[k].AddMinutes(valuesMinute[0]);
						k++;
					}
					break;
				case "BYHOUR":
					string[] hourTexts = patternBits[1].Split(new char[] { ',' });
					int valueH = 0;
					List<int> valuesHour = new List<int>();
					int hourIndex = 0;
					while (hourIndex < hourTexts.Length)
					{
						string v = hourTexts[hourIndex];
						// Hours must be 0 to 23, with the same all-or-nothing rejection as seconds
						// and minutes.
						if (!TryParseNumber(v, 0, 23, false, out valueH))
						{
							return false;
						}
						valuesHour.Add(valueH);
						hourIndex++;
					}
					if (valuesHour.Count <= 0)
					{
						break;
					}
					int timesBeforeHours = parser.times.Count;
					int l = 0;
					while (l < timesBeforeHours)
					{
						int i = 0;
						while (i < valuesHour.Count)
						{
							parser.times.Add(parser.times[l].AddHours(valuesHour[i]));
							i++;
						}
						parser.times[l] = parser.times[l].AddHours(valuesHour[0]);
						l++;
					}
					break;
				case "BYDAY":
					string[] dayTexts = patternBits[1].Split(new char[] { ',' });
					int dayIndex = 0;
					while (dayIndex < dayTexts.Length)
					{
						string v = dayTexts[dayIndex];
						// Unlike the other BY parts, an entry that WeekdayOccurrence.Parse cannot
						// read is dropped silently instead of failing the call.
						WeekdayOccurrence occurrence = WeekdayOccurrence.Parse(v);
						if (occurrence != null)
						{
							parser.weekDays.Add(occurrence);
						}
						dayIndex++;
					}
					break;
				case "BYMONTHDAY":
					// Month days 1 to 31 are accepted, and allowLast also lets -1 through.
					if (!TryParseNumberList(patternBits[1], 1, 31, parser.monthDays, true))
					{
						return false;
					}
					break;
				case "BYWEEKNO":
				// Rules with BYWEEKNO or BYYEARDAY are refused outright.
				case "BYYEARDAY":
					return false;
				case "BYMONTH":
					if (!TryParseNumberList(patternBits[1], 1, 12, parser.months, false))
					{
						return false;
					}
					break;
				case "BYSETPOS":
					// Only one set position is supported, and values must be 1 to 5 or -1. The
					// count is checked after appending, so "BYSETPOS=2,3" or a repeated BYSETPOS
					// key leaves two entries and fails.
					if (!TryParseNumberList(patternBits[1], 1, 5, parser.setPositions, true) || parser.setPositions.Count > 1)
					{
						return false;
					}
					break;
				case "WKST":
					DayOfWeek day;
					if (!TryParseWeekDay(patternBits[1], out day))
					{
						return false;
					}
					parser.weekStart = day;
					break;
				default:
					break;
			}
		}
		return CreateRules(parser, recurrences);
	}

	/// <summary>
	/// Checks which BY parts each frequency may carry. Weekly allows only plain BYDAY days (ordinal
	/// 1). Daily allows none of BYDAY, BYMONTHDAY, BYMONTH or BYSETPOS, and Monthly forbids
	/// BYMONTH. Monthly or Yearly with BYSETPOS need plain BYDAY days, since CreateRules then takes
	/// the week from BYSETPOS and drops BYDAY ordinals.
	/// </summary>
	private static bool Validate(RecurrenceRuleCodec parser)
	{
		{
			switch (parser.frequency)
			{
				case RecurrenceTypeEnum.Weekly:
					if (parser.monthDays.Count > 0 || parser.months.Count > 0 || parser.setPositions.Count > 0)
					{
						return false;
					}
					foreach (WeekdayOccurrence day in parser.weekDays)
					{
						if (day.Ordinal != 1)
						{
							return false;
						}
					}
					break;
				case RecurrenceTypeEnum.Daily:
					if (parser.weekDays.Count > 0 || parser.monthDays.Count > 0 || parser.months.Count > 0 || parser.setPositions.Count > 0)
					{
						return false;
					}
					break;
				case RecurrenceTypeEnum.Monthly:
					if (parser.months.Count > 0)
					{
						return false;
					}
					if (parser.setPositions.Count > 0)
					{
						foreach (WeekdayOccurrence day in parser.weekDays)
						{
							if (day.Ordinal != 1)
							{
								return false;
							}
						}
					}
					break;
				case RecurrenceTypeEnum.Yearly:
					if (parser.setPositions.Count > 0)
					{
						foreach (WeekdayOccurrence day in parser.weekDays)
						{
							if (day.Ordinal != 1)
							{
								return false;
							}
						}
					}
					break;
			}
		}
		return true;
	}

	/// <summary>
	/// Builds rules once Validate passes. The base rule carries the count or end date, interval,
	/// week start and type. For Monthly and Yearly, each extra BYDAY, BYMONTHDAY or BYMONTH value
	/// becomes a copy of the base rule with just that value changed.
	/// </summary>
	private static bool CreateRules(RecurrenceRuleCodec parser, List<RecurrenceRule> recurrences)
	{
		if (!Validate(parser))
		{
			return false;
		}
		var newRules = new List<RecurrenceRule>();
		RecurrenceRule rule = new RecurrenceRule();
		newRules.Add(rule);
		// COUNT wins over UNTIL. With "COUNT=5;UNTIL=..." only rule.count is set, and dateEnd
		// stays unset when neither key was given.
		if (parser.count == 0)
		{
			if (parser.until != DateTime.MaxValue)
			{
				rule.dateEnd = parser.until;
			}
		}
		else
		{
			rule.count = parser.count;
		}
		rule.interval = parser.interval;
		rule.weekStart = parser.weekStart;
		rule.type = parser.frequency;
		switch (parser.frequency)
		{
			case RecurrenceTypeEnum.Weekly:
				// Weekly folds all BYDAY entries into one flags value, so "BYDAY=MO,WE" gives a
				// single rule for Monday and Wednesday.
				rule.weekDays = WeekdayOccurrence.ToWeekDays(parser.weekDays);
				break;
			case RecurrenceTypeEnum.Monthly:
				// With BYSETPOS the rule becomes MonthlyNth, using the position as the week. For
				// example, "BYDAY=MO,TU,WE,TH,FR;BYSETPOS=-1" gives one rule with all five
				// weekdays and weekOfMonth cast from 5.
				if (parser.setPositions.Count > 0)
				{
					rule.type = RecurrenceTypeEnum.MonthlyNth;
					rule.weekOfMonth = (WeekOfMonthEnum)parser.setPositions[0];
					rule.weekDays = WeekdayOccurrence.ToWeekDays(parser.weekDays);
				}
				else
				{
					// Without BYSETPOS, each BYDAY entry gets its own rule, using its own ordinal
					// as the week, and the type turns Nth when that ordinal is not First.
					// "BYDAY=2TU,FR" gives the base rule for Tuesday with ordinal 2 and one copy
					// for Friday.
					if (parser.weekDays.Count > 0)
					{
						rule.weekDays = ToWeekDaysEnum(parser.weekDays[0].Day);
						rule.weekOfMonth = (WeekOfMonthEnum)parser.weekDays[0].Ordinal;
						if (rule.weekOfMonth != WeekOfMonthEnum.First)
						{
							rule.type = RecurrenceTypeEnum.MonthlyNth;
						}
						parser.weekDays.RemoveAt(0);
						while (parser.weekDays.Count > 0)
						{
							// Each copy is built from the base rule with the copy constructor,
							// then given its own day and ordinal.
							var copy = new RecurrenceRule(rule);
							copy.weekDays = ToWeekDaysEnum(parser.weekDays[0].Day);
							copy.weekOfMonth = (WeekOfMonthEnum)parser.weekDays[0].Ordinal;
							if (copy.weekOfMonth != WeekOfMonthEnum.First)
							{
								copy.type = RecurrenceTypeEnum.MonthlyNth;
							}
							newRules.Add(copy);
							parser.weekDays.RemoveAt(0);
						}
					}
					else
					{
						// BYMONTHDAY is used only when there is no BYDAY, giving one rule per
						// month day.
						if (parser.monthDays.Count > 0)
						{
							rule.dayOfMonth = parser.monthDays[0];
							parser.monthDays.RemoveAt(0);
							while (parser.monthDays.Count > 0)
							{
								var copy = new RecurrenceRule(rule);
								copy.dayOfMonth = parser.monthDays[0];
								newRules.Add(copy);
								parser.monthDays.RemoveAt(0);
							}
						}
					}
				}
				break;
			case RecurrenceTypeEnum.Yearly:
				if (parser.setPositions.Count > 0)
				{
					rule.type = RecurrenceTypeEnum.YearlyNth;
					rule.weekOfMonth = (WeekOfMonthEnum)parser.setPositions[0];
					rule.weekDays = WeekdayOccurrence.ToWeekDays(parser.weekDays);
				}
				else
				{
					// Same per-entry expansion as Monthly, turning the type into YearlyNth
					// instead.
					if (parser.weekDays.Count > 0)
					{
						rule.weekDays = ToWeekDaysEnum(parser.weekDays[0].Day);
						rule.weekOfMonth = (WeekOfMonthEnum)parser.weekDays[0].Ordinal;
						if (rule.weekOfMonth != WeekOfMonthEnum.First)
						{
							rule.type = RecurrenceTypeEnum.YearlyNth;
						}
						parser.weekDays.RemoveAt(0);
						while (parser.weekDays.Count > 0)
						{
							var copy = new RecurrenceRule(rule);
							copy.weekDays = ToWeekDaysEnum(parser.weekDays[0].Day);
							copy.weekOfMonth = (WeekOfMonthEnum)parser.weekDays[0].Ordinal;
							if (copy.weekOfMonth != WeekOfMonthEnum.First)
							{
								copy.type = RecurrenceTypeEnum.YearlyNth;
							}
							newRules.Add(copy);
							parser.weekDays.RemoveAt(0);
						}
					}
				}
				// Month days, then months, are applied to the base rule. Each copy is built from
				// the base rule as it stands at that moment, not from earlier copies, so the month
				// list adds one rule per extra month rather than crossing with the month-day
				// rules.
				if (parser.monthDays.Count > 0)
				{
					rule.dayOfMonth = parser.monthDays[0];
					parser.monthDays.RemoveAt(0);
					while (parser.monthDays.Count > 0)
					{
						var copy = new RecurrenceRule(rule);
						copy.dayOfMonth = parser.monthDays[0];
						newRules.Add(copy);
						parser.monthDays.RemoveAt(0);
					}
				}
				if (parser.months.Count > 0)
				{
					rule.month = parser.months[0];
					parser.months.RemoveAt(0);
					while (parser.months.Count > 0)
					{
						var copy = new RecurrenceRule(rule);
						copy.month = parser.months[0];
						newRules.Add(copy);
						parser.months.RemoveAt(0);
					}
				}
				break;
		}
		if (parser.times.Count > 0)
		{
			foreach (RecurrenceRule existing in recurrences)
			{
				existing.timeOfDay = parser.times[0];
			}
		}
		if (parser.times.Count > 1)
		{
			int existingCount = recurrences.Count;
			int i = 1;
			while (i < parser.times.Count)
			{
				int j = 0;
				while (j < existingCount)
				{
					RecurrenceRule copy = new RecurrenceRule(recurrences[j]);
					copy.timeOfDay = parser.times[i];
					recurrences.Add(copy);
					j++;
				}
				i++;
			}
		}
		// A COUNT cannot be shared across several rules, so expanding into more than one rule with
		// COUNT fails. This check comes before AddRange, so none of the new rules reach the
		// caller's list.
		if (newRules.Count > 1 && parser.count > 0)
		{
			return false;
		}
		recurrences.AddRange(newRules);
		return true;
	}

	/// <summary>
	/// Maps System.DayOfWeek to the matching WeekDaysEnum flag, giving None for a value outside the
	/// seven days.
	/// </summary>
	public static WeekDaysEnum ToWeekDaysEnum(DayOfWeek day)
	{
		switch (day)
		{
			case DayOfWeek.Friday:
				return WeekDaysEnum.Friday;
			case DayOfWeek.Monday:
				return WeekDaysEnum.Monday;
			case DayOfWeek.Saturday:
				return WeekDaysEnum.Saturday;
			case DayOfWeek.Sunday:
				return WeekDaysEnum.Sunday;
			case DayOfWeek.Thursday:
				return WeekDaysEnum.Thursday;
			case DayOfWeek.Tuesday:
				return WeekDaysEnum.Tuesday;
			case DayOfWeek.Wednesday:
				return WeekDaysEnum.Wednesday;
			default:
				return WeekDaysEnum.None;
		}
	}

	/// <summary>
	/// Lower-cases and trims the text, then accepts min..max, or -1 when allowLast is set, and
	/// returns -1 as 5. So with min 1, max 5 and allowLast, "-1" yields 5, "3" yields 3 and "6"
	/// fails.
	/// </summary>
	private static bool TryParseNumber(string s, int min, int max, bool allowLast, out int value)
	{
		s = s.ToLower().Trim();
		if (int.TryParse(s, out value) && ((allowLast && value == -1) || value >= min && value <= max))
		{
			if (value == -1)
			{
				value = 5;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Parses comma-separated numbers into the list and stops at the first bad one. Values read
	/// before it stay in the list, which Parse discards by returning false.
	/// </summary>
	private static bool TryParseNumberList(string text, int min, int max, List<int> list, bool allowLast)
	{
		int value = 0;
		string[] strings = text.Split(new char[] { ',' });
		int index = 0;
		while (index < strings.Length)
		{
			string s = strings[index];
			if (TryParseNumber(s, min, max, allowLast, out value))
			{
				list.Add(value);
			}
			else
			{
				return false;
			}
			index++;
		}
		return true;
	}

	/// <summary>
	/// Reads a two-letter day code case-insensitively after trimming. On failure, day is left as
	/// Monday and false is returned.
	/// </summary>
	private static bool TryParseWeekDay(string value, out DayOfWeek day)
	{
		day = DayOfWeek.Monday;
		switch (value.ToUpper().Trim())
		{
			case "MO":
				day = DayOfWeek.Monday;
				break;
			case "SU":
				day = DayOfWeek.Sunday;
				break;
			case "TU":
				day = DayOfWeek.Tuesday;
				break;
			case "WE":
				day = DayOfWeek.Wednesday;
				break;
			case "TH":
				day = DayOfWeek.Thursday;
				break;
			case "FR":
				day = DayOfWeek.Friday;
				break;
			case "SA":
				day = DayOfWeek.Saturday;
				break;
			default:
				return false;
		}
		return true;
	}

	/// <summary>
	/// Writes the RRULE line, then EXDATE and RDATE lines when there are removed or changed
	/// occurrences, with times in local format under the local zone id.
	/// </summary>
	internal static void WriteRule(StreamWriter sw, RecurrencePattern rp)
	{
		string rrule = "RRULE:FREQ=";
		switch (rp.RecurrenceType)
		{
			case RecurrenceTypeEnum.Daily:
				rrule = rrule + "DAILY";
				break;
			case RecurrenceTypeEnum.Monthly:
				rrule = rrule + "MONTHLY";
				rrule = rrule + ";BYMONTHDAY=" + rp.DayOfMonth.ToString();
				break;
			case RecurrenceTypeEnum.MonthlyNth:
				rrule = rrule + "MONTHLY";
				rrule = rrule + FormatBySetPos(rp);
				rrule = rrule + FormatByDay(rp.GetDaysOfWeek());
				break;
			// Workdays is written as WEEKLY, with its days taken from the pattern's Info.WorkDays.
			case RecurrenceTypeEnum.Workdays:
				rrule = rrule + "WEEKLY";
				rrule = rrule + FormatByDay(rp.Info.WorkDays);
				break;
			case RecurrenceTypeEnum.Weekly:
				rrule = rrule + "WEEKLY";
				rrule = rrule + FormatByDay(rp.GetDaysOfWeek());
				break;
			case RecurrenceTypeEnum.Yearly:
				rrule = rrule + "YEARLY";
				rrule = rrule + ";BYMONTHDAY=" + rp.DayOfMonth.ToString();
				rrule = rrule + ";BYMONTH=" + rp.MonthOfYear.ToString();
				break;
			case RecurrenceTypeEnum.YearlyNth:
				rrule = rrule + "YEARLY";
				rrule = rrule + ";BYMONTH=" + rp.MonthOfYear.ToString();
				rrule = rrule + FormatBySetPos(rp);
				rrule = rrule + FormatByDay(rp.GetDaysOfWeek());
				break;
			default:
				break;
		}
		// INTERVAL is left out at 1, matching the reader's default.
		if (rp.Interval > 1)
		{
			rrule = rrule + ";INTERVAL=" + rp.Interval.ToString();
		}
		// When the pattern has an end, a positive Occurrences writes COUNT; otherwise the pattern
		// end date is written as UNTIL.
		if (!rp.NoEndDate)
		{
			if (rp.Occurrences > 0)
			{
				rrule = rrule + ";COUNT=" + rp.Occurrences.ToString();
			}
			else
			{
				rrule = rrule + ";UNTIL=" + CalendarFormat.FormatLocalDateTime(rp.PatternEndDate);
			}
		}
		sw.WriteLine(rrule);
		// Removed and changed occurrences are both excluded at the occurrence's date plus the
		// parent appointment's start time, and changed ones are added back by RDATE at their
		// actual start. If the parent starts at 10:00 and one occurrence moved to 14:00 the same
		// day, EXDATE gets that date at 10:00 and RDATE gets it at 14:00.
		if (rp.RemovedOccurrences.Count > 0 || rp.Exceptions.Count > 0)
		{
			string exdate = "EXDATE;TZID=" + CalendarFormat.LocalTimeZoneId + ":";
			foreach (Appointment appointment in rp.RemovedOccurrences)
			{
				exdate = exdate + CalendarFormat.FormatLocalDateTime(appointment.Start.Date.Add(rp.ParentAppointment.Start.TimeOfDay)) + ",";
			}
			foreach (Appointment appointment in rp.Exceptions)
			{
				exdate = exdate + CalendarFormat.FormatLocalDateTime(appointment.Start.Date.Add(rp.ParentAppointment.Start.TimeOfDay)) + ",";
			}
			// At least one item was appended, so dropping the last character removes only the
			// trailing comma.
			sw.WriteLine(exdate.Substring(0, exdate.Length - 1));
		}
		if (rp.Exceptions.Count > 0)
		{
			string rdate = "RDATE;TZID=" + CalendarFormat.LocalTimeZoneId + ":";
			foreach (Appointment appointment in rp.Exceptions)
			{
				rdate = rdate + CalendarFormat.FormatLocalDateTime(appointment.Start) + ",";
			}
			sw.WriteLine(rdate.Substring(0, rdate.Length - 1));
		}
	}

	/// <summary>
	/// Days are written in the fixed order FR, MO, SA, SU, TH, TU, WE whatever the list order, and
	/// the final trailing comma is cut off.
	/// </summary>
	private static string FormatByDay(List<DayOfWeek> days)
	{
		string bydays = ";BYDAY=";
		if (days.Contains(DayOfWeek.Friday))
		{
			bydays += "FR,";
		}
		if (days.Contains(DayOfWeek.Monday))
		{
			bydays += "MO,";
		}
		if (days.Contains(DayOfWeek.Saturday))
		{
			bydays += "SA,";
		}
		if (days.Contains(DayOfWeek.Sunday))
		{
			bydays += "SU,";
		}
		if (days.Contains(DayOfWeek.Thursday))
		{
			bydays += "TH,";
		}
		if (days.Contains(DayOfWeek.Tuesday))
		{
			bydays += "TU,";
		}
		if (days.Contains(DayOfWeek.Wednesday))
		{
			bydays += "WE,";
		}
		bydays = bydays.Substring(0, bydays.Length - 1);
		return bydays;
	}

	/// <summary>
	/// Returns the two-letter code for one day, or an empty string for a value outside the seven
	/// days.
	/// </summary>
	internal static string FormatWeekDay(DayOfWeek day)
	{
		switch (day)
		{
			case DayOfWeek.Friday:
				return "FR";
			case DayOfWeek.Monday:
				return "MO";
			case DayOfWeek.Saturday:
				return "SA";
			case DayOfWeek.Sunday:
				return "SU";
			case DayOfWeek.Thursday:
				return "TH";
			case DayOfWeek.Tuesday:
				return "TU";
			case DayOfWeek.Wednesday:
				return "WE";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// WeekOfMonthEnum.Last is written as -1, and any other week as its integer value.
	/// </summary>
	private static string FormatBySetPos(RecurrencePattern rp)
	{
		string bypos = string.Empty;
		if (rp.Instance == WeekOfMonthEnum.Last)
		{
			bypos = ";BYSETPOS=-1";
		}
		else
		{
			bypos = ";BYSETPOS=" + ((int)rp.Instance).ToString();
		}
		return bypos;
	}

	/// <summary>
	/// Holds days of week with week number.
	/// </summary>
	private class WeekdayOccurrence
	{
		/// <summary>
		/// A day code without a number keeps ordinal 1, which Validate treats as a plain day.
		/// </summary>
		private int ordinal = 1;
		private DayOfWeek day;

		public int Ordinal
		{
			get
			{
				return ordinal;
			}
		}

		public DayOfWeek Day
		{
			get
			{
				return day;
			}
		}

		private WeekdayOccurrence()
		{
		}

		/// <summary>
		/// Reads a BYDAY entry. When it is longer than two characters, everything but the last two
		/// characters is the ordinal (1 to 4, or -1 stored as 5) and the last two are the day code.
		/// So "-1FR" gives Friday with ordinal 5, and "MO" gives Monday with ordinal 1. Returns
		/// null if either part is unreadable.
		/// </summary>
		public static WeekdayOccurrence Parse(string s)
		{
			WeekdayOccurrence occurrence = new WeekdayOccurrence();
			if (s.Length > 2)
			{
				int ordinal = 0;
				if (TryParseNumber(s.Substring(0, s.Length - 2), 1, 4, true, out ordinal))
				{
					occurrence.ordinal = ordinal;
				}
				else
				{
					return null;
				}
				s = s.Substring(s.Length - 2, 2);
			}
			DayOfWeek weekDay;
			if (!TryParseWeekDay(s, out weekDay))
			{
				return null;
			}
			occurrence.day = weekDay;
			return occurrence;
		}

		/// <summary>
		/// ORs each entry's day into one flags value and drops the ordinals; an empty list gives
		/// None.
		/// </summary>
		public static WeekDaysEnum ToWeekDays(List<WeekdayOccurrence> list)
		{
			WeekDaysEnum value = WeekDaysEnum.None;
			foreach (WeekdayOccurrence occurrence in list)
			{
				value |= ToWeekDaysEnum(occurrence.Day);
			}
			return value;
		}
	}
}
