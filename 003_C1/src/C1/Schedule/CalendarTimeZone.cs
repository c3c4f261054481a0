/*
 * Reads and writes iCalendar text and stores schedules as XML. ParseTimeZone turns a VTIMEZONE
 * block into a CalendarTimeZone, calling TimeZonePeriod.Parse for each STANDARD or DAYLIGHT part,
 * and caches it by TZID in the static KnownZones dictionary. CalendarFormat.TryParseDateTime reads
 * that cache when a date carries a TZID parameter. GetPeriod builds periods on demand from RDATE
 * lists and yearly rules. CalendarFormat also folds and unfolds lines and writes events and
 * alarms, and XmlScheduleStorage writes and reads the storage's collections under one C1Schedule
 * element.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using C1.Schedule;
namespace C1.Schedule
{
	/// <summary>
	/// A zone read from a VTIMEZONE block. It holds a base zone copied by TZID when one can be
	/// found, plus the parsed periods keyed by their start time.
	/// </summary>
	internal class CalendarTimeZone : TimeZoneInfo //Information from .ics file
	{
		/// <summary>
		/// Static cache shared by every storage, keyed by TZID. ParseTimeZone adds to it, and
		/// replaces an entry only with one whose LAST-MODIFIED is later.
		/// </summary>
		internal static Dictionary<string, CalendarTimeZone> KnownZones = new Dictionary<string, CalendarTimeZone>();
		/// <summary>
		/// The SortedList keeps starts in ascending order, and GetPeriod depends on that order when
		/// it scans for the latest start at or before a time. ExtendCollection adds generated
		/// starts here.
		/// </summary>
		private SortedList<DateTime, TimeZonePeriod> changes;//dates of changes in TimeZone
		private string _borrowedTimeZoneId;		//the id of TimeZone from this imported TimeZone 
		private DateTime _lastModified = DateTime.MinValue;		//date time of last modified, necessary for determining the latest version of this time zone
		/// <summary>
		/// Supplies the CalendarInfo that ExtendCollection and the YearlyNth day check use.
		/// </summary>
		private C1ScheduleStorage _storage;

		internal CalendarTimeZone(C1ScheduleStorage storage)
			: base()
		{
			_storage = storage;
			changes = new SortedList<DateTime, TimeZonePeriod>();
		}

		/// <summary>convert .ics file to TimeZoneInfo read line by line</summary>
		/// <param name="sr">StreamReader for reading</param>
		/// <param name="storage">C1schedule storage for current work.</param>
		internal static bool ParseTimeZone(StreamReader sr, C1ScheduleStorage storage)
		{
			// The zone stays local until END:VTIMEZONE, so a parse that fails part way leaves
			// KnownZones unchanged.
			CalendarTimeZone importedTz = new CalendarTimeZone(storage);
			string input = sr.ReadLine();
			while (input != null)//The cycle below read file line by line to fill the collection till input is not null
			{
				if (input.Length == 0)
				{
					input = sr.ReadLine();
					continue;
				}
				// Only the text between the first and second colon is used as the value. A key
				// that carries parameters, such as TZID with a semicolon, matches none of the
				// cases below.
				string[] temp = input.Split(new char[] { ':' });
				if (temp.Length < 2)
				{
					return false;

				}
				DateTime stamp;
				switch (temp[0].ToUpper())
				{
					case "TZID":
						importedTz._borrowedTimeZoneId = temp[1];
						// For an id that is already cached, the base zone is not copied, but the
						// rest of the block is still read, so a newer version can still replace
						// the cached one at END.
						if (KnownZones.ContainsKey(importedTz._borrowedTimeZoneId))
						{
							input = sr.ReadLine();
							continue;
						}
						TimeZoneInfo tm = TimeZoneInfo.GetTimeZone(importedTz._borrowedTimeZoneId);
						// When no zone exists for the id, the zone is built from the file's
						// periods alone.
						if (tm == null)
						{
							input = sr.ReadLine();
							continue;
						}
						importedTz.CopyFrom(tm);
						break;
					case "LAST-MODIFIED":
						// If LAST-MODIFIED fails to parse, the stamp stays at MinValue, so this
						// version never replaces a cached one.
						if (CalendarFormat.TryParseDateTime(temp[1], "", out stamp))
						{
							importedTz._lastModified = stamp;
						}
						break;
					// TimeZonePeriod.Parse reads the lines up to and including the period's END
					// line. The outer loop therefore never sees END:STANDARD or END:DAYLIGHT.
					case "BEGIN":
						TimeZonePeriod tempTz = null;
						const string Standard = "STANDARD";
						//Begin of Daylight(or standard) - bound of Daylight or Standard change - begin
						//creating of tzc for standard or daylight
						if (temp[1].ToUpper() == Standard)
						{
							tempTz = TimeZonePeriod.Parse(sr, false);
						}
						else if (temp[1].ToUpper() == "DAYLIGHT")
						{
							tempTz = TimeZonePeriod.Parse(sr, true);
						}
						//End of Daylight(or standard) - bound of daylight or standard change - begin
						//Adding of tzc to importedTz
						if (tempTz != null)
						{
							// The indexer overwrites a period with the same start instead of
							// throwing on a duplicate key.
							importedTz.changes[tempTz.Start] = tempTz;
						}
						else
						{
							// A BEGIN for any other component, or a period that fails to parse,
							// aborts the whole zone.
							return false;
						}
						break;
					case "END"://Bound of standard's and daylight's description
						if (!temp[1].ToUpper().Contains("VTIMEZONE"))//for multiple standard or daylight descriptions
						{
							input = sr.ReadLine();
							continue;
						}
						//Tests whether the known zones already contain this TZID
						if (KnownZones.ContainsKey(importedTz._borrowedTimeZoneId))
						{
							// Only a strictly later stamp replaces the cached zone. With an equal
							// or older stamp the cached zone is kept and this one is dropped,
							// though the call still reports success.
							if (KnownZones[importedTz._borrowedTimeZoneId]._lastModified < importedTz._lastModified)
							{
								KnownZones.Remove(importedTz._borrowedTimeZoneId);
							}
							else
							{
								return true;
							}
						}
						KnownZones.Add(importedTz._borrowedTimeZoneId, importedTz);
						return true;
					default:
						break;
				}
				input = sr.ReadLine();
			}
			// The stream ended before END:VTIMEZONE.
			return false;
		}

		internal string ZoneId
		{
			get { return _borrowedTimeZoneId; }
		}

		internal DateTime LastModified
		{
			get { return _lastModified; }
			set { _lastModified = value; }
		}

		/// <summary>
		/// Returns the period with the latest start at or before dt, or null. The first pass
		/// returns early only when dt falls between two known starts. If dt is past the last start,
		/// or before the first, the periods are extended and scanned again. Example: with starts
		/// Mar 26 and Oct 29 2023, dt Jul 1 2023 returns the March period. For dt Jul 1 2024 the
		/// result comes from the starts generated for 2024.
		/// </summary>
		internal TimeZonePeriod GetPeriod(DateTime dt)
		{
			DateTime result = DateTime.MinValue;
			for (int i = 0; i < changes.Count; i++)
			{
				if (dt >= changes.Keys[i])
				{
					result = changes.Keys[i];
				}
				else
				{
					if (result == DateTime.MinValue)
					{
						// no data
						break;
					}
					return changes[result];
				}
			}

			// not found relevant date into changes list
			// update changes collection
			ExtendCollection(dt, _storage.Info);
			foreach (var item in changes)
			{
				if (dt >= item.Key)
				{
					result = item.Key;
				}
				else
				{
					break;
				}
			}

			if (result == DateTime.MinValue)
				return null;
			return changes[result];
		}

		internal DateTime ToUtc(DateTime dt)
		{
			// With no period, the base zone's StandardOffset is used.
			TimeZonePeriod currentStandardConversion = GetPeriod(dt);
			TimeSpan offset = (currentStandardConversion != null) ? currentStandardConversion.OffsetTo : StandardOffset;

			// Example: 12:00 in a period whose OffsetTo is +02:00 gives 10:00 UTC. The kind is
			// forced to Utc whatever the input kind.
			return DateTime.SpecifyKind(dt.Subtract(offset), DateTimeKind.Utc);
		}

		internal DateTime ToLocal(DateTime dt)
		{
			// Converts to the machine's local time, not to this zone's.
			return ToUtc(dt).ToLocalTime();
		}

		/// <summary>
		/// Turns RDATE lists and yearly rules into concrete period starts, up to two years past dt.
		/// </summary>
		private void ExtendCollection(DateTime dt, CalendarInfo info)
		{
			int n = changes.Count;
			for (int i = 0; i < n; i++)
			{
				// Each RDATE becomes a period with the same offsets. Dates are removed as they are
				// used, so later calls do not expand them again.
				while (changes[changes.Keys[i]].RecurrenceDates != null && changes[changes.Keys[i]].RecurrenceDates.Count > 0)
				{
					DateTime newdt = changes[changes.Keys[i]].RecurrenceDates[0];
					if (!changes.ContainsKey(newdt))
						changes.Add(newdt, new TimeZonePeriod(changes[changes.Keys[i]], newdt));
					changes[changes.Keys[i]].RecurrenceDates.RemoveAt(0);
				}
			}
			// Loops over a copy because new periods are added to changes inside the loop.
			foreach (var item in new List<TimeZonePeriod>(changes.Values))
			{
				// Periods built from a recurrence date have Rules left null, so they are skipped.
				if (item.Rules == null)
					continue;
				foreach (var recur in item.Rules)
				{
					// Steps a year at a time from the rule's first date. Example: a first date of
					// Mar 29 2020 and dt Jun 1 2024 visit the years 2020 to 2026, because Mar 29
					// 2026 is still before Jun 1 2026. The loop stops past dateEnd unless noEnd is
					// set.
					for (DateTime check = recur.dateBeginning; check < dt.AddYears(2); check = check.AddYears(1))
					{
						if ((!recur.noEnd) && check > recur.dateEnd)
							break;
						if (recur.type == RecurrenceTypeEnum.Yearly)
						{
							// The generated start falls at midnight of the rule's month and day.
							// Parse fills in the day and month from DTSTART when the rule omits
							// them.
							DateTime newCheck = new DateTime(check.Year, recur.month, recur.dayOfMonth);
							if ((recur.noEnd || !(newCheck > recur.dateEnd)) && (newCheck >= recur.dateBeginning && !changes.ContainsKey(newCheck)))
								changes.Add(newCheck, new TimeZonePeriod(item, newCheck));
						}
						else if (recur.type == RecurrenceTypeEnum.YearlyNth)
						{
							// Scans every day of the rule's month and keeps the first one, on or
							// after dateBeginning, that recur.Contains accepts.
							DateTime forCheck = new DateTime(check.Year, recur.month, 1);
							for (DateTime monthEnd = forCheck.AddMonths(1); forCheck < monthEnd; forCheck = forCheck.AddDays(1))
							{
								if (forCheck >= recur.dateBeginning && recur.Contains(forCheck, _storage.Info))
								{
									if (!changes.ContainsKey(forCheck))
										changes.Add(forCheck, new TimeZonePeriod(item, forCheck));
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes a VTIMEZONE for the machine's zone. The old TimeZone API gives this year's
		/// daylight dates and the current offset. Each adjustment rule of System.TimeZoneInfo.Local
		/// becomes one RRULE line in each block.
		/// </summary>
		internal static void WriteTimeZone(StreamWriter sw)
		{
			sw.WriteLine("BEGIN:VTIMEZONE");//prolog
			TimeZone local = TimeZone.CurrentTimeZone;
			DaylightTime daylightChanges = local.GetDaylightChanges(DateTime.UtcNow.ToLocalTime().Year);
			TimeSpan standartOffset = local.GetUtcOffset(DateTime.UtcNow.ToLocalTime());
			DateTime start = daylightChanges.Start;
			DateTime end;
			TimeSpan standartShift;
			TimeSpan daylightShift;
			// During daylight time the current offset is the daylight one, and standard is derived
			// from it. Example: +03:00 with a one-hour Delta gives standard +02:00. Outside
			// daylight time the derivation runs the other way.
			if (local.IsDaylightSavingTime(DateTime.UtcNow.ToLocalTime()))
			{
				end = daylightChanges.End;
				daylightShift = standartOffset;
				standartShift = daylightShift.Subtract(daylightChanges.Delta);
			}
			else
			{
				standartShift = standartOffset;
				daylightShift = standartShift.Add(daylightChanges.Delta);
				// Previous timezone end
				if (daylightChanges.End < DateTime.UtcNow.ToLocalTime())
				{
					end = daylightChanges.End; // current
				}
				else
					end = local.GetDaylightChanges(DateTime.UtcNow.ToLocalTime().Year - 1).End;
			}

			sw.WriteLine("TZID:" + CalendarFormat.LocalTimeZoneId);
			sw.WriteLine("BEGIN:STANDARD");
			sw.WriteLine("TZNAME:Standard Time");
			sw.WriteLine("DTSTART:" + CalendarFormat.FormatLocalDateTime(end));
			System.TimeZoneInfo.AdjustmentRule[] tr = System.TimeZoneInfo.Local.GetAdjustmentRules();
			foreach (System.TimeZoneInfo.AdjustmentRule rule in tr)
			{
				var rrule = "RRULE:FREQ=YEARLY;INTERVAL=1;";
				// UNTIL is written only for a rule with a finite end date.
				if (rule.DateEnd != DateTime.MaxValue.Date)
				{
					rrule += "UNTIL=" + CalendarFormat.FormatLocalDateTime(rule.DateEnd) + ";";
				}
				System.TimeZoneInfo.TransitionTime standardStart = rule.DaylightTransitionEnd;
				if (standardStart.IsFixedDateRule)
				{
					rrule += "BYMONTHDAY=" + standardStart.Day.ToString(CultureInfo.InvariantCulture) + ";";
					rrule += "BYMONTH=" + standardStart.Month.ToString(CultureInfo.InvariantCulture) + ";";
				}
				else
				{
					var week = standardStart.Week;
					// Week 5 means the last such weekday of the month, which iCalendar writes as
					// -1.
					if (week > 4) week = -1;
					rrule += "BYDAY=" + week.ToString(CultureInfo.InvariantCulture) + RecurrenceRuleCodec.FormatWeekDay(standardStart.DayOfWeek) + ";";
					rrule += "BYMONTH=" + standardStart.Month.ToString(CultureInfo.InvariantCulture) + ";";
				}
				sw.WriteLine(rrule);
			}
			// The standard block goes from the daylight offset to the standard offset. The
			// daylight block below reverses them.
			sw.WriteLine("TZOFFSETFROM:" + ConvertTimeSpan(daylightShift));
			sw.WriteLine("TZOFFSETTO:" + ConvertTimeSpan(standartShift));
			sw.WriteLine("END:STANDARD");
			sw.WriteLine("BEGIN:DAYLIGHT");
			sw.WriteLine("TZNAME:Daylight Savings Time");
			sw.WriteLine("DTSTART:" + CalendarFormat.FormatLocalDateTime(start));
			foreach (System.TimeZoneInfo.AdjustmentRule rule in tr)
			{
				var rrule = "RRULE:FREQ=YEARLY;INTERVAL=1;";
				if (rule.DateEnd != DateTime.MaxValue.Date)
				{
					rrule += "UNTIL=" + CalendarFormat.FormatLocalDateTime(rule.DateEnd) + ";";
				}
				System.TimeZoneInfo.TransitionTime daylightStart = rule.DaylightTransitionStart;
				if (daylightStart.IsFixedDateRule)
				{
					rrule += "BYMONTHDAY=" + daylightStart.Day.ToString(CultureInfo.InvariantCulture) + ";";
					rrule += "BYMONTH=" + daylightStart.Month.ToString(CultureInfo.InvariantCulture) + ";";
				}
				else
				{
					var week = daylightStart.Week;
					if (week > 4) week = -1;
					rrule += "BYDAY=" + week.ToString(CultureInfo.InvariantCulture) + RecurrenceRuleCodec.FormatWeekDay(daylightStart.DayOfWeek) + ";";
					rrule += "BYMONTH=" + daylightStart.Month.ToString(CultureInfo.InvariantCulture) + ";";
				}
				sw.WriteLine(rrule);
			}
			sw.WriteLine("TZOFFSETFROM:" + ConvertTimeSpan(standartShift));
			sw.WriteLine("TZOFFSETTO:" + ConvertTimeSpan(daylightShift));
			sw.WriteLine("END:DAYLIGHT");
			sw.WriteLine("END:VTIMEZONE");
		}

		/// <summary>
		/// Writes a sign, then hours and minutes as two digits each. Example: minus 5 h 30 min
		/// gives "-0530". Days and seconds are not written.
		/// </summary>
		private static string ConvertTimeSpan(TimeSpan time)
		{
			string result = "";
			// Duration() differs from the value only when the value is negative.
			if (time.Duration() != time)
			{
				result += "-";
				time = time.Duration();
			}
			else
				result += "+";
			result += time.Hours.ToString("d2") + time.Minutes.ToString("d2");
			return result;
		}
	}

	/// <summary>
	/// One STANDARD or DAYLIGHT part: its start, offsets, RDATE list and yearly rules.
	/// </summary>
	internal class TimeZonePeriod
	{
		internal DateTime Start;
		internal TimeSpan OffsetTo;
		internal TimeSpan OffsetFrom;
		internal List<DateTime> RecurrenceDates;
		internal List<RecurrenceRule> Rules;

		/// <summary>
		/// Used by Parse, and gives both lists a non-null start.
		/// </summary>
		private TimeZonePeriod()
			: base()
		{
			Rules = new List<RecurrenceRule>();
			RecurrenceDates = new List<DateTime>();
		}

		/// <summary>
		/// Builds a period generated from a date. It copies only the offsets and leaves Rules and
		/// RecurrenceDates null, so ExtendCollection does not expand it further.
		/// </summary>
		internal TimeZonePeriod(TimeZonePeriod tzs, DateTime dt)
		{
			Start = dt;
			OffsetFrom = tzs.OffsetFrom;
			OffsetTo = tzs.OffsetTo;
		}

		/// <summary>
		/// Reads the lines after a BEGIN:STANDARD or BEGIN:DAYLIGHT up to the next END line. Any
		/// bad line returns null, which makes ParseTimeZone fail.
		/// </summary>
		internal static TimeZonePeriod Parse(StreamReader sr, bool daylightFlag)
		{
			TimeZonePeriod tempTimeZoneSection = new TimeZonePeriod();
			string input = sr.ReadLine();
			List<RecurrenceRule> tempRecurrences = new List<RecurrenceRule>();
			List<DateTime> tempDates = new List<DateTime>();
			while (input != null)//The cycle below read file line by line to fill the collection till input is not null
			{
				if (input.Length == 0)
				{
					input = sr.ReadLine();
					continue;
				}
				string[] temp = input.Split(new char[] { ':' });
				if (temp.Length < 2)
				{
					return null;
				}

				DateTime tempDategTime;
				TimeSpan timeSpan;
				switch (temp[0].ToUpper())
				{
					case "DTSTART":
						if (CalendarFormat.TryParseDateTime(temp[1], "", out tempDategTime))
						{
							tempTimeZoneSection.Start = tempDategTime;
						}
						else
						{
							return null;
						}
						break;
					case "TZOFFSETFROM":
						if (!DecodeUTCOffset(temp[1], out timeSpan))
							return null;
						tempTimeZoneSection.OffsetFrom = timeSpan;
						break;
					case "TZOFFSETTO":
						if (!DecodeUTCOffset(temp[1], out timeSpan))
							return null;
						tempTimeZoneSection.OffsetTo = timeSpan;
						break;
					case "RRULE":
						if (!RecurrenceRuleCodec.Parse(temp[1], tempRecurrences))
							return null;
						break;
					case "RDATE":
						// The empty parameters string means RDATE values get no TZID conversion.
						if (!CalendarFormat.TryParseDateList(temp[1], tempDates, ""))
							return null;
						break;
					// Any END line closes the period, whatever its value.
					case "END"://Bound of standard's and daylight's description
						if (tempRecurrences.Count > 0)
							for (int i = 0; i < tempRecurrences.Count; i++)
							{
								RecurrenceRule rec = tempRecurrences[i];
								if (rec.type != RecurrenceTypeEnum.Yearly && rec.type != RecurrenceTypeEnum.YearlyNth)
								{
									tempRecurrences.RemoveAt(i);
									continue;
								}
								// Rule parts left unset take their values from DTSTART. Example:
								// DTSTART on Sunday Mar 29 2020 gives a bare YearlyNth rule
								// weekday Sunday, month 3 and a first date of Mar 29 2020.
								if (rec.type == RecurrenceTypeEnum.Yearly && rec.dayOfMonth == 0)
								{
									rec.dayOfMonth = tempTimeZoneSection.Start.Day;
								}
								if (rec.type == RecurrenceTypeEnum.YearlyNth && rec.weekDays == 0)
								{
									rec.weekDays = RecurrenceRuleCodec.ToWeekDaysEnum(tempTimeZoneSection.Start.DayOfWeek);
								}
								if (rec.month == 0)
								{
									rec.month = tempTimeZoneSection.Start.Month;
								}
								if (rec.dateBeginning == DateTime.MinValue)
								{
									rec.dateBeginning = tempTimeZoneSection.Start.Date;
								}
							}
						tempTimeZoneSection.Rules = tempRecurrences;
						// With no RDATE, the empty list from the constructor stays in place.
						if (tempDates.Count > 0)
						{
							tempDates.Sort();
							tempTimeZoneSection.RecurrenceDates = tempDates;
						}
						return tempTimeZoneSection;
				}
				input = sr.ReadLine();
			}

			return null;
		}

		/// <summary>
		/// Accepts an optional sign followed by HHMM. Anything after four digits is ignored.
		/// Example: "-0430" gives minus 270 minutes, while "+05" fails the length check. On failure
		/// the result is zero.
		/// </summary>
		private static bool DecodeUTCOffset(string value, out TimeSpan res)
		{
			res = TimeSpan.FromMinutes(0);
			int hours = 0;
			int minutes = 0;
			value = value.Trim();

			bool minus = value.StartsWith("-");
			if (value.StartsWith("-") || value.StartsWith("+"))
			{
				value = value.Substring(1);
			}

			if (value.Length < 4)
				return false;

			if (!int.TryParse(value.Substring(0, 2), out hours))
				return false;
			if (!int.TryParse(value.Substring(2, 2), out minutes))
				return false;
			res = TimeSpan.FromMinutes(hours * 60 + minutes);
			if (minus)
			{
				res = res.Negate();
			}

			return true;
		}
	}

	internal static class CalendarFormat
	{
		/// <summary>
		/// Splits lines longer than 75 characters into 74-character pieces and starts each
		/// continuation with a space. Example: a 160-character line becomes lines of 74, 74 and 14
		/// characters. Both streams are rewound first. Neither the reader nor the writer is
		/// disposed, so both streams stay open.
		/// </summary>
		internal static void FoldLines(Stream src, Stream dst)
		{
			StreamWriter sWriter = new StreamWriter(dst);
			StreamReader reader = new StreamReader(src);
			src.Position = 0;
			dst.Position = 0;

			var readLine = reader.ReadLine();
			while (readLine != null)
			{
				while (readLine.Length > 75)
				{
					sWriter.WriteLine(readLine.Substring(0, 74));
					readLine = " " + readLine.Substring(74);
				}
				sWriter.WriteLine(readLine);
				readLine = reader.ReadLine();
			}

			sWriter.Flush();
		}

		/// <summary>
		/// Joins continuation lines by removing each CRLF that is followed by a space or tab. After
		/// writing, dst is rewound so the caller can read it from the start.
		/// </summary>
		internal static void UnfoldLines(Stream src, Stream dst)
		{
			StreamWriter sWriter = new StreamWriter(dst);
			StreamReader reader = new StreamReader(src);
			src.Position = 0;
			dst.Position = 0;
			string result = reader.ReadToEnd();
			result = result.Replace("\r\n ", "");
			result = result.Replace("\r\n\t", "");
			sWriter.Write(result);
			sWriter.Flush();
			dst.Position = 0;
		}

		internal static string LocalTimeZoneId
		{
			get
			{
				string tempId = System.TimeZoneInfo.Local.Id;
				// Example: "Pacific Standard Time" becomes "Pacific". Ids without that phrase are
				// returned unchanged.
				if (tempId.Contains("Standard Time"))
				{
					tempId = tempId.Substring(0, tempId.IndexOf("Standard Time")).Trim();
				}
				return tempId;
			}
		}

		internal static void WriteCalendarEnd(StreamWriter sw)
		{
			sw.WriteLine("END:VCALENDAR");
			sw.Flush();
		}

		/// <summary>
		/// Example: "a,b;c" becomes "a\,b\;c". Line breaks become the two-character escapes.
		/// </summary>
		internal static string EscapeText(string value)
		{
			return value.Replace(",", @"\,").Replace(@";", @"\;").Replace("\n", @"\n").Replace("\r", @"\r");
		}

		/// <summary>
		/// Example: 1 day 2 h 30 min gives "P1DT2H30M0S", and minus 15 minutes gives "-PT0H15M0S".
		/// The time part is always written, including zero fields.
		/// </summary>
		internal static string FormatDuration(TimeSpan time)
		{
			string result = "";
			if (time.Duration() != time)
			{
				time = time.Duration();
				result += "-";
			}
			result += "P";
			if (time.TotalDays >= 1)
				result += ((int)time.TotalDays).ToString() + "D";
			result += "T" + time.Hours.ToString() + "H" + time.Minutes.ToString() + "M" + time.Seconds.ToString() + "S";
			return result;
		}

		internal static string FormatDateValue(DateTime dat)
		{
			// Includes the VALUE=DATE parameter and its colon, so callers append it directly after
			// "DTSTART;".
			return "VALUE=DATE:" + dat.ToString("yyyyMMdd");
		}

		internal static string FormatUtcDateTime(DateTime dat)
		{
			// ToUniversalTime treats a Local or Unspecified value as local time before the Z is
			// added.
			return FormatLocalDateTime(dat.ToUniversalTime()) + "Z";
		}

		internal static string FormatLocalDateTime(DateTime dat)
		{
			return dat.ToString("yyyyMMdd") + "T" + dat.ToString("HHmmss");
		}

		/// <summary>
		/// Reads yyyyMMdd at fixed positions, then HHmmss after a T, with seconds required. A
		/// trailing Z means UTC, and the result is converted to local time. Otherwise the value is
		/// taken as local, and a TZID parameter converts it through a cached zone first, or through
		/// a base zone by id. Example: "20240105T083000Z" is 08:30 UTC shown in local time.
		/// </summary>
		internal static bool TryParseDateTime(string value, string parameters, out DateTime res)
		{
			value = value.ToUpper().Trim();
			int year = 0;
			int month = 0;
			int day = 0;
			int hour = 0;
			int minute = 0;
			int second = 0;
			res = DateTime.MinValue;
			if (!int.TryParse(value.Substring(0, 4), out year))
				return false;
			if (!int.TryParse(value.Substring(4, 2), out month))
				return false;
			if (!int.TryParse(value.Substring(6, 2), out day))
				return false;
			if (value.Contains("T"))
			{
				if (!int.TryParse(value.Substring(9, 2), out hour))
					return false;
				if (!int.TryParse(value.Substring(11, 2), out minute))
					return false;
				if ((value.Length <= 13) || !int.TryParse(value.Substring(13, 2), out second))
					return false;
			}
			if (value.EndsWith("Z"))
			{
				res = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc).ToLocalTime();
			}
			else
			{
				res = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Local);
				if (parameters.Contains("TZID="))
				{
					// Example: "TZID=Europe/Berlin" leaves "Europe/Berlin".
					parameters = parameters.Substring(parameters.IndexOf('=') + 1);
					if (CalendarTimeZone.KnownZones.ContainsKey(parameters))
					{
						res = CalendarTimeZone.KnownZones[parameters].ToLocal(res);
					}
					else
					{
						TimeZoneInfo tz = TimeZoneInfo.GetTimeZone(parameters);
						if (tz != null)
						{
							res = tz.ToUniversalTime(res).ToLocalTime();
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Reads weeks, days, hours, minutes and seconds in that order. Parts that do not parse
		/// count as zero, and the method returns true in every case. Everything up to P is skipped,
		/// sign included, so "-PT15M" and "PT15M" both give 15 minutes. Example: "P1W2D" gives 9
		/// days.
		/// </summary>
		internal static bool TryParseDuration(string value, out TimeSpan outTime)
		{
			value = value.Trim().ToUpper();
			value = value.Substring(value.IndexOf('P') + 1);
			int days = 0;
			int hours = 0;
			int minutes = 0;
			int seconds = 0;
			int res = 0;
			int act = 0;
			if (value.Contains("W"))
			{
				act = value.IndexOf('W');
				if (int.TryParse(value.Substring(0, act), out res))
					days = res * 7;
				value = value.Substring(act + 1);
			}
			if (value.Contains("D"))
			{
				act = value.IndexOf('D');
				if (int.TryParse(value.Substring(0, act), out res))
					days += res;
				value = value.Substring(act + 1);
			}
			// Without a T, IndexOf returns -1 and the whole rest is kept, so M after days alone is
			// still read as minutes.
			value = value.Substring(value.IndexOf('T') + 1);
			if (value.Contains("H"))
			{
				act = value.IndexOf('H');
				if (int.TryParse(value.Substring(0, act), out res))
					hours = res;
				value = value.Substring(act + 1);
			}
			if (value.Contains("M"))
			{
				act = value.IndexOf('M');
				if (int.TryParse(value.Substring(0, act), out res))
					minutes = res;
				value = value.Substring(act + 1);
			}
			if (value.Contains("S"))
			{
				act = value.IndexOf('S');
				if (int.TryParse(value.Substring(0, act), out res))
					seconds = res;
			}
			outTime = new TimeSpan(days, hours, minutes, seconds);
			return true;
		}

		/// <summary>
		/// Dates that parse are added even when another item fails. The result is false if any item
		/// failed.
		/// </summary>
		internal static bool TryParseDateList(string value, List<DateTime> dates, string parameters)
		{
			bool res = true;
			string[] splittedValue = value.Split(new char[] { ',' });
			foreach (string item in splittedValue)
			{
				DateTime dat;
				if (TryParseDateTime(item, parameters, out dat))
				{
					dates.Add(dat);
				}
				else
				{
					res = false;
				}
			}
			return res;
		}
		/// <summary>
		/// Writes one VEVENT. All-day events use date values, and other events use UTC date-times.
		/// </summary>
		internal static void WriteEvent(StreamWriter sw, Appointment apt)
		{
			sw.WriteLine("BEGIN:VEVENT");
			// The UID comes from the appointment Id, so exporting the same appointment again gives
			// the same UID.
			sw.WriteLine("UID:" + apt.Id.ToString() + "@calendar.example");
			DateTime aptStart = apt.Start;
			DateTime aptEnd = apt.End;
			// For a recurring master, the start moves to the pattern's start date while keeping
			// the time of day, and the end becomes start plus Duration.
			if (apt.RecurrenceState == RecurrenceStateEnum.Master)//recurring
			{
				DateTime curDate = apt.GetRecurrencePattern().PatternStartDate;
				curDate = curDate.Date;
				aptStart = curDate.Add(apt.Start.TimeOfDay);
				aptEnd = aptStart.Add(apt.Duration);
			}
			if (apt.AllDayEvent)
			{
				sw.WriteLine("DTSTART;" + CalendarFormat.FormatDateValue(aptStart));
				sw.WriteLine("DTEND;" + CalendarFormat.FormatDateValue(aptEnd));
			}
			else
			{
				sw.WriteLine("DTSTART:" + CalendarFormat.FormatUtcDateTime(aptStart));
				sw.WriteLine("DTEND:" + CalendarFormat.FormatUtcDateTime(aptEnd));
			}
			sw.WriteLine("SEQUENCE:0");
			if (!string.IsNullOrEmpty(apt.Body))
			{
				sw.WriteLine("DESCRIPTION:" + EscapeText(apt.Body));
			}
			if (!string.IsNullOrEmpty(apt.Subject))
			{
				sw.WriteLine("SUMMARY:" + EscapeText(apt.Subject));
			}
			if (apt.Private)
			{
				sw.WriteLine("CLASS:PRIVATE");
			}
			else
			{
				sw.WriteLine("CLASS:PUBLIC");
			}
			if (apt.Categories.Count > 0)
			{
				string res = "CATEGORIES:";
				foreach (Category ctr in apt.Categories)
				{
					res += ctr.Text + ",";
				}
				// Drops the trailing comma left by the loop.
				sw.WriteLine(res.Substring(0, res.Length - 1));
			}

			if (apt.Resources.Count > 0)
			{
				string res = "RESOURCES:";
				foreach (Resource rs in apt.Resources)
				{
					res += rs.Text + ",";
				}
				sw.WriteLine(res.Substring(0, res.Length - 1));
			}
			if (!string.IsNullOrEmpty(apt.Location))
			{
				sw.WriteLine("LOCATION:" + EscapeText(apt.Location));
			}
			if (!string.IsNullOrEmpty(apt.CustomData))
			{
				sw.WriteLine("X-C1-CUSTOMDATA:" + EscapeText(apt.CustomData));
			}
			if (!string.IsNullOrEmpty(apt.AppointmentType))
			{
				sw.WriteLine("X-C1-APPTYPE:" + EscapeText(apt.AppointmentType));
			}
			// Importance maps to iCalendar priorities 1, 5 and 9. Any other value writes no
			// PRIORITY line.
			switch (apt.Importance)
			{
				case ImportanceEnum.High:
					sw.WriteLine("PRIORITY:" + 1.ToString());
					break;
				case ImportanceEnum.Low:
					sw.WriteLine("PRIORITY:" + 9.ToString());
					break;
				case ImportanceEnum.Normal:
					sw.WriteLine("PRIORITY:" + 5.ToString());
					break;
			}


			if (apt.BusyStatus != null)
			{
				// Stores the status id and text in a custom property. TRANSP is OPAQUE only for a
				// Busy status type.
				sw.WriteLine("X-C1-STATUS:" + apt.BusyStatus.Id.ToString() + ":"
					+ BasePersistableObject.GetValidString(apt.BusyStatus.Text));
				if (apt.BusyStatus.StatusType == StatusTypeEnum.Busy)
				{
					sw.WriteLine("TRANSP:OPAQUE");
				}
				else
				{
					sw.WriteLine("TRANSP:TRANSPARENT");
				}
			}

			// The "none" label is not exported.
			if (apt.Label != null && apt.Label.Id != LabelCollection.NoneLabelId)
			{
				sw.WriteLine("X-C1-LABEL:" + apt.Label.Id.ToString() + ":"+ BasePersistableObject.GetValidString(apt.Label.Text));
			}
			foreach (Contact item in apt.Links)
			{
				sw.WriteLine("CONTACT:" + item.Text);
			}

			if (apt.ReminderSet)
			{
				CalendarFormat.WriteAlarm(sw, apt);
			}

			if (apt.IsRecurring)
			{
				RecurrenceRuleCodec.WriteRule(sw, apt.GetRecurrencePattern());
			}
			sw.WriteLine("DTSTAMP:" + CalendarFormat.FormatUtcDateTime(DateTime.UtcNow));
			sw.WriteLine("END:VEVENT");
		}

		/// <summary>
		/// Example: a 15-minute reminder gives the trigger "-PT0H15M0S". TryParseDuration reads
		/// that back as 15 minutes.
		/// </summary>
		internal static void WriteAlarm(StreamWriter sw, Appointment apt)
		{
			sw.WriteLine("BEGIN:VALARM");
			if (apt.ReminderPlaySound)
			{
				sw.WriteLine("ACTION:AUDIO");
			}
			else
			{
				sw.WriteLine("ACTION:DISPLAY");
				sw.WriteLine("DESCRIPTION:" + apt.Subject);
			}
			sw.WriteLine("TRIGGER:" + CalendarFormat.FormatDuration(apt.ReminderTimeBeforeStart.Negate()));
			sw.WriteLine("END:VALARM");
		}

		/// <summary>
		/// Turns on the reminder first, then reads lines up to END:VALARM. END lines for other
		/// components are skipped. Returns false if the stream ends first or a line has no colon.
		/// </summary>
		internal static bool ReadAlarm(StreamReader sr, Appointment apt)
		{
			apt.SetReminder();
			char[] separator = { ':' };
			string input = sr.ReadLine();
			while (input != null)//The cycle below read file line by line to fill the collection till input is not null
			{
				if (input.Length == 0)
				{
					input = sr.ReadLine();
					continue;
				}
				string[] temp = input.Split(separator);
				if (temp.Length < 2)
				{
					return false;

				}
				switch (temp[0].ToUpper())
				{
					case "ACTION":
						// Any action without AUDIO leaves ReminderPlaySound as it was.
						if (temp[1].ToUpper().Contains("AUDIO"))
						{
							apt.ReminderPlaySound = true;
						}
						break;
					case "TRIGGER":
						TimeSpan span;
						TryParseDuration(temp[1], out span);
						apt.ReminderTimeBeforeStart = span;
						break;
					case "END":
						if (temp[1].ToUpper().Contains("VALARM"))
							return true;
						break;
				}
				input = sr.ReadLine();
			}
			return false;
		}
	}
	internal class XmlScheduleStorage : ScheduleSerializerBase
	{
		internal static XmlWriterSettings WriterSettings;
		internal static XmlReaderSettings ReaderSettings;
		/// <summary>
		/// Returns the text of the current element, or of the current text node, and leaves the
		/// reader just after it. An empty element, a non-interactive reader or a node that is not
		/// text gives an empty string.
		/// </summary>
		public static string ReadElementText(XmlReader r)
		{
			if (r.ReadState != ReadState.Interactive) return string.Empty;

			if (r.NodeType == XmlNodeType.Element)
			{
				if (r.IsEmptyElement || !r.Read() || r.NodeType == XmlNodeType.EndElement)
					return string.Empty;
			}

			string res = string.Empty;
			if (r.NodeType == XmlNodeType.Text)
			{
				res = r.Value;
				r.Read();
			}
			return res;
		}

		/// <summary>
		/// Whitespace, comments and processing instructions are ignored, so the Read loops below
		/// reach elements directly. DTDs are rejected.
		/// </summary>
		static XmlScheduleStorage()
		{
			WriterSettings = new XmlWriterSettings();
			ReaderSettings = new XmlReaderSettings();

			//=> Settings for writing XML document
			WriterSettings.OmitXmlDeclaration = true;
			ReaderSettings.DtdProcessing = DtdProcessing.Prohibit;
			ReaderSettings.IgnoreWhitespace = true;
			ReaderSettings.IgnoreComments = true;
			ReaderSettings.IgnoreProcessingInstructions = true;
		}

		public XmlScheduleStorage(C1ScheduleStorage storage)
			: base(storage)
		{
		}

		/// <summary>
		/// WriteProlog opens the root and writes the lookup collections, the appointments follow,
		/// and Close ends the root. This order must be kept. Empty collections are not written.
		/// </summary>
		protected override void WriteStreamData(Stream saveStream)
		{
			using (XmlWriter wr = XmlWriter.Create(saveStream, WriterSettings))
			{
				WriteProlog(wr);

				if (appointments.Count > 0)
				{
					wr.WriteStartElement("Appointments");
					foreach (Appointment item in appointments)
					{
						item.ToXml(wr);
					}
					wr.WriteEndElement();
				}
				Close(wr);
			}
		}

		protected override void ReadStreamData(Stream loadStream)
		{
			using (XmlReader rd = XmlReader.Create(loadStream, ReaderSettings))
			{
				// The first node read must be named C1Schedule; otherwise an ApplicationException
				// is thrown.
				if (rd.Read() && rd.Name == "C1Schedule")
				{
					// Disposing each subtree reader leaves rd on that child's end tag, so the next
					// Read moves to the next sibling. The loop stops at the first node that is not
					// an element, such as the root's end tag. Unknown groups are skipped.
					while (rd.Read() && (rd.NodeType == XmlNodeType.Element))
					{
						using (XmlReader progReader = rd.ReadSubtree())
						{
							switch (rd.Name)
							{
								case "Categories":
									this.ReadCollection<Category>(progReader, categories);
									break;
								case "Labels":
									this.ReadCollection<Label>(progReader, labels);
									break;
								case "Resources":
									this.ReadCollection<Resource>(progReader, resources);
									break;
								case "Statuses":
									this.ReadCollection<Status>(progReader, statuses);
									break;
								case "Contacts":
									this.ReadCollection<Contact>(progReader, contacts);
									break;
								case "Owners":
									this.ReadCollection<Contact>(progReader, ownerContacts);
									break;
								case "Appointments":
									this.ReadAppointments(progReader);
									break;
								default:
									break;
							}
						}
					}
					return;
				}
				throw new ApplicationException(Localization.C1Localizer.GetString("Exceptions", "XmlImportError", "Cannot find C1Schedule node."));
			}
		}

		/// <summary>
		/// The first Read moves the fresh subtree reader onto the group element. Each later Read
		/// moves to the next child, and each child gets its own subtree reader for FromXml.
		/// </summary>
		private void ReadCollection<T>(XmlReader reader, List<T> list) where T : BaseObject, new()
		{
			reader.Read();
			while (reader.Read() && reader.NodeType == XmlNodeType.Element)
			{
				using (XmlReader subtreeReader = reader.ReadSubtree())
				{
					T item = new T();
					item.FromXml(subtreeReader);
					list.Add(item);
				}
			}
		}

		/// <summary>
		/// Uses the same reading pattern as ReadCollection. Each appointment is linked to the
		/// storage's appointment collection before it parses its XML.
		/// </summary>
		private void ReadAppointments(XmlReader reader)
		{
			reader.Read();
			while (reader.Read() && reader.NodeType == XmlNodeType.Element)
			{
				using (XmlReader subtreeReader = reader.ReadSubtree())
				{
					Appointment apt = new Appointment();
					apt.ParentCollection = storage.AppointmentStorage.Appointments;
					apt.FromXml(subtreeReader);
					appointments.Add(apt);
				}
			}
		}

		/// <summary>
		/// Leaves the C1Schedule element open so the appointments can follow. Close must end it.
		/// </summary>
		private void WriteProlog(XmlWriter w)
		{
			w.WriteStartElement("C1Schedule");
			// The version attribute holds the full name of the executing assembly.
			w.WriteAttributeString("version", Assembly.GetExecutingAssembly().FullName);

			if (categories.Count > 0)
			{
				w.WriteStartElement("Categories");
				foreach (Category c in categories)
				{
					c.ToXml(w);
				}
				w.WriteEndElement();
			}

			if (labels.Count > 0)
			{
				w.WriteStartElement("Labels");
				foreach (Label l in labels)
				{
					l.ToXml(w);
				}
				w.WriteEndElement();
			}

			if (resources.Count > 0)
			{
				w.WriteStartElement("Resources");
				foreach (Resource r in resources)
				{
					r.ToXml(w);
				}
				w.WriteEndElement();
			}

			if (statuses.Count > 0)
			{
				w.WriteStartElement("Statuses");
				foreach (Status s in statuses)
				{
					s.ToXml(w);
				}
				w.WriteEndElement();
			}

			if (contacts.Count > 0)
			{
				w.WriteStartElement("Contacts");
				foreach (Contact c in contacts)
				{
					c.ToXml(w);
				}
				w.WriteEndElement();
			}

			if (ownerContacts.Count > 0)
			{
				w.WriteStartElement("Owners");
				foreach (Contact c in ownerContacts)
				{
					c.ToXml(w);
				}
				w.WriteEndElement();
			}
		}

		private static void Close(XmlWriter w)
		{
			w.WriteEndElement();
			w.Flush();
		}
	}
}
