/*
 * Reads an iCalendar stream into the schedule storage. Import copies and unfolds the stream, then
 * Read walks its lines and hands each VTIMEZONE to CalendarTimeZone and each VEVENT to ReadEvent.
 * ReadEvent fills one Appointment and one CalendarEntry per event, putting events with a
 * RECURRENCE-ID in _instances and the others in _events. BuildAppointments keeps the highest
 * SEQUENCE of each UID, turns each RRULE into a series through ApplyRule and attaches the changed
 * instances through AddInstance. Any part that cannot be parsed clears _complete, and Import
 * throws only after every built appointment has been stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace C1.Schedule
{
	/// <summary>
	/// Reads an iCalendar (RFC 2445) stream into appointments: time zones, events with their
	/// alarms, recurrence rules, added and excluded dates, and changed instances given as events
	/// with a RECURRENCE-ID.
	/// </summary>
	internal class CalendarImport
	{
		/// <summary>
		/// Categories, resources, contacts, labels and statuses named by events are looked up in,
		/// or added to, this storage's collections.
		/// </summary>
		private readonly C1ScheduleStorage _storage;
		/// <summary>
		/// Events without a RECURRENCE-ID, in stream order, each with the recurrence data that is
		/// applied only after all events are read.
		/// </summary>
		private readonly List<KeyValuePair<Appointment, CalendarEntry>> _events = new List<KeyValuePair<Appointment, CalendarEntry>>();
		private readonly List<KeyValuePair<Appointment, CalendarEntry>> _instances = new List<KeyValuePair<Appointment, CalendarEntry>>();
		/// <summary>
		/// Holds the original occurrence date of each changed instance, keyed by the instance's
		/// appointment, for AddInstance.
		/// </summary>
		private readonly Dictionary<Appointment, DateTime> _recurrenceIds = new Dictionary<Appointment, DateTime>();
		/// <summary>
		/// Starts true; any unparsable part, or an event left open at the end of the stream, sets
		/// it false.
		/// </summary>
		private bool _complete = true;

		private CalendarImport(C1ScheduleStorage storage)
		{
			_storage = storage;
		}

		/// <summary>
		/// Reads the stream into the storage; an event whose UID names an appointment the storage
		/// holds updates it.
		/// </summary>
		internal static void Import(Stream stream, C1ScheduleStorage storage)
		{
			CalendarImport import = new CalendarImport(storage);
			MemoryStream source = new MemoryStream();
			// CopyTo copies from the stream's current position, so the caller's stream must be
			// positioned at the start of the calendar.
			stream.CopyTo(source);
			MemoryStream unfolded = new MemoryStream();
			// Lines are unfolded first because Read and ReadEvent treat each line as one complete
			// property.
			CalendarFormat.UnfoldLines(source, unfolded);
			import.Read(new StreamReader(unfolded));
			foreach (Appointment apt in import.BuildAppointments())
			{
				AppointmentCollection appointments = storage.AppointmentStorage.Appointments;
				// Existing appointments are found by Id, which is set only when the event's UID
				// held a GUID, so a re-imported event updates its appointment instead of adding a
				// copy.
				Appointment target = appointments[apt.Id];
				if (target != null)
				{
					apt.ParentCollection = appointments;
					target.CopyFrom(apt, false);
				}
				else
					appointments.Add(apt);
			}
			// The exception comes after the loop, so the events that could be read are already in
			// the storage when the caller sees it.
			if (!import._complete)
				throw new InvalidDataException(Localization.C1Localizer.GetString("Exceptions", "NotAllInforImported", "Not all information was imported."));
		}

		private void Read(StreamReader sr)
		{
			bool inCalendar = false;
			string line;
			while ((line = sr.ReadLine()) != null)
			{
				// Lines are matched trimmed and upper-cased, so "begin:vevent" also starts an
				// event; any other line outside a block is skipped.
				switch (line.Trim().ToUpperInvariant())
				{
					case "BEGIN:VCALENDAR":
						inCalendar = true;
						break;
					case "BEGIN:VTIMEZONE":
						// The time zone parser reads its block from the same reader, so its lines
						// are consumed before this loop continues.
						if (!CalendarTimeZone.ParseTimeZone(sr, _storage))
							_complete = false;
						break;
					case "BEGIN:VEVENT":
						ReadEvent(sr);
						break;
				}
			}
			// Thrown before BuildAppointments runs, so a stream without BEGIN:VCALENDAR stores
			// nothing even if it held events.
			if (!inCalendar)
				throw new InvalidDataException(Localization.C1Localizer.GetString("Exceptions", "InvalidVCALInformation", "The stream holds no iCalendar object."));
		}

		/// <summary>
		/// Splits a content line into its name, its parameters and its value.
		/// </summary>
		private static bool SplitLine(string line, out string name, out string parameters, out string value)
		{
			name = parameters = value = string.Empty;
			// The first colon ends the head, so the value may itself contain colons.
			// "SUMMARY;LANGUAGE=en:A:B" gives name "SUMMARY", parameters "LANGUAGE=en" and value
			// "A:B"; only the name is upper-cased.
			int colon = line.IndexOf(':');
			if (colon < 0)
				return false;
			value = line.Substring(colon + 1);
			string head = line.Substring(0, colon);
			int semicolon = head.IndexOf(';');
			name = (semicolon < 0 ? head : head.Substring(0, semicolon)).ToUpperInvariant();
			parameters = semicolon < 0 ? string.Empty : head.Substring(semicolon + 1);
			return true;
		}

		private void ReadEvent(StreamReader sr)
		{
			Appointment apt = new Appointment();
			CalendarEntry entry = new CalendarEntry();
			// End, duration and recurrence id are held until END:VEVENT, because they may come
			// before or after DTSTART.
			DateTime? end = null;
			TimeSpan? duration = null;
			DateTime? recurrenceId = null;
			string line;
			while ((line = sr.ReadLine()) != null)
			{
				string name, parameters, value;
				if (line.Length == 0 || !SplitLine(line, out name, out parameters, out value))
					continue;
				DateTime date;
				string upper = parameters.ToUpperInvariant();
				switch (name)
				{
					case "END":
						if (value.Trim().ToUpperInvariant() != "VEVENT")
							break;
						// DTEND wins over DURATION; with neither, an all-day event lasts one day
						// and any other event lasts zero, which relies on DTSTART having set
						// AllDayEvent.
						if (end.HasValue)
							apt.End = end.Value;
						else if (duration.HasValue)
							apt.Duration = duration.Value;
						else if (apt.AllDayEvent)
							apt.Duration = TimeSpan.FromDays(1);
						else
							apt.Duration = TimeSpan.Zero;
						if (recurrenceId.HasValue)
						{
							_recurrenceIds[apt] = recurrenceId.Value;
							_instances.Add(new KeyValuePair<Appointment, CalendarEntry>(apt, entry));
						}
						else
							_events.Add(new KeyValuePair<Appointment, CalendarEntry>(apt, entry));
						return;
					case "BEGIN":
						// The alarm is read by CalendarFormat from the same reader; other BEGIN
						// blocks are not skipped here.
						if (value.Trim().ToUpperInvariant() == "VALARM" && !CalendarFormat.ReadAlarm(sr, apt))
							_complete = false;
						break;
					case "UID":
						entry.uid = value.Trim();
						Guid id;
						// A UID like "guid@host" is parsed up to the '@'; a UID that is no GUID
						// leaves the appointment's own id, while entry.uid keeps the full text for
						// matching revisions and instances.
						int at = entry.uid.IndexOf('@');
						if (TryParseGuid(at < 0 ? entry.uid : entry.uid.Substring(0, at), out id))
							apt.Id = id;
						break;
					case "SEQUENCE":
						// A SEQUENCE that does not parse sets the revision to 0.
						int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out entry.revision);
						break;
					case "STATUS":
						// IndexOf gives -1 for an unknown status, so the codes are 0 unknown, 1
						// tentative, 2 confirmed and 3 cancelled; AddInstance tests for 3.
						entry.status = Array.IndexOf(new[] { "TENTATIVE", "CONFIRMED", "CANCELLED" }, value.Trim().ToUpperInvariant()) + 1;
						break;
					case "DTSTART":
						if (CalendarFormat.TryParseDateTime(value, parameters, out date))
						{
							apt.Start = date;
							entry.startDate = date;
							// "VALUE=DATE" is also a substring of "VALUE=DATE-TIME", hence the
							// second test.
							apt.AllDayEvent = upper.Contains("VALUE=DATE") && !upper.Contains("VALUE=DATE-TIME");
						}
						else
							_complete = false;
						break;
					case "DTEND":
						if (CalendarFormat.TryParseDateTime(value, parameters, out date))
							end = date;
						break;
					case "DURATION":
						TimeSpan span;
						if (CalendarFormat.TryParseDuration(value, out span))
							duration = span;
						break;
					case "RECURRENCE-ID":
						if (CalendarFormat.TryParseDateTime(value, parameters, out date))
							recurrenceId = date;
						break;
					case "SUMMARY":
						apt.Subject = UnescapeText(value);
						break;
					case "DESCRIPTION":
						apt.Body = UnescapeText(value);
						break;
					case "LOCATION":
						apt.Location = UnescapeText(value);
						break;
					case "X-C1-CUSTOMDATA":
						apt.CustomData = UnescapeText(value);
						break;
					case "X-C1-APPTYPE":
						apt.AppointmentType = UnescapeText(value);
						break;
					case "CLASS":
						// Any class other than PUBLIC, such as PRIVATE or CONFIDENTIAL, makes the
						// appointment private.
						apt.Private = value.Trim().ToUpperInvariant() != "PUBLIC";
						break;
					case "PRIORITY":
						int priority;
						// Priorities 1 to 4 give High, 5 gives Normal and 6 and above give Low; 0
						// and unparsable values leave Importance unchanged.
						if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out priority) && priority > 0)
							apt.Importance = priority < 5 ? ImportanceEnum.High : priority == 5 ? ImportanceEnum.Normal : ImportanceEnum.Low;
						break;
					case "CATEGORIES":
						foreach (string text in SplitList(value))
							apt.Categories.Add(Find(_storage.CategoryStorage.Categories, Guid.Empty, text));
						break;
					case "RESOURCES":
						foreach (string text in SplitList(value))
							apt.Resources.Add(Find(_storage.ResourceStorage.Resources, Guid.Empty, text));
						break;
					case "CONTACT":
						apt.Links.Add(Find(_storage.ContactStorage.Contacts, Guid.Empty, UnescapeText(value)));
						break;
					case "X-C1-LABEL":
						// Labels and statuses carry an "id:text" value, read by FindById.
						apt.Label = FindById(_storage.LabelStorage.Labels, value);
						break;
					case "X-C1-STATUS":
						apt.BusyStatus = FindById(_storage.StatusStorage.Statuses, value);
						break;
					case "RRULE":
						if (!RecurrenceRuleCodec.Parse(value, entry.rules))
							_complete = false;
						break;
					case "EXRULE":
						if (!RecurrenceRuleCodec.Parse(value, entry.exceptionRules))
							_complete = false;
						break;
					case "RDATE":
						// VALUE=PERIOD selects the period parser; any other RDATE is read as a
						// list of dates.
						if (!(upper.Contains("VALUE=PERIOD") ? TimePeriod.ParseList(value, entry.periods, parameters) : CalendarFormat.TryParseDateList(value, entry.dates, parameters)))
							_complete = false;
						break;
					case "EXDATE":
						if (!(upper.Contains("VALUE=PERIOD") ? TimePeriod.ParseList(value, entry.exceptionPeriods, parameters) : CalendarFormat.TryParseDateList(value, entry.exceptionDates, parameters)))
							_complete = false;
						break;
				}
			}
			// Reached only when the stream ends inside an event; that event is dropped and the
			// import counts as incomplete.
			_complete = false;
		}

		/// <summary>
		/// Makes the read events appointments: of events with the same UID the highest SEQUENCE
		/// is kept; each recurrence rule gives one series, with the excluded dates removed, the
		/// added dates and the changed instances as its exceptions.
		/// </summary>
		private List<Appointment> BuildAppointments()
		{
			Dictionary<string, KeyValuePair<Appointment, CalendarEntry>> byUid = new Dictionary<string, KeyValuePair<Appointment, CalendarEntry>>();
			List<KeyValuePair<Appointment, CalendarEntry>> events = new List<KeyValuePair<Appointment, CalendarEntry>>();
			foreach (KeyValuePair<Appointment, CalendarEntry> ev in _events)
			{
				KeyValuePair<Appointment, CalendarEntry> known;
				// Of events sharing a UID the higher SEQUENCE wins and ties keep the earlier one:
				// SEQUENCE 0 then 2 keeps the second, 2 then 2 keeps the first. Events with an
				// empty UID are always kept.
				if (ev.Value.uid.Length > 0 && byUid.TryGetValue(ev.Value.uid, out known))
				{
					if (known.Value.revision >= ev.Value.revision)
						continue;
					events.Remove(known);
				}
				if (ev.Value.uid.Length > 0)
					byUid[ev.Value.uid] = ev;
				events.Add(ev);
			}

			List<Appointment> result = new List<Appointment>();
			foreach (KeyValuePair<Appointment, CalendarEntry> ev in events)
			{
				Appointment apt = ev.Key;
				CalendarEntry entry = ev.Value;
				// Without RRULE, each RDATE becomes a separate appointment: a date with the
				// event's duration, a period with its own length.
				if (entry.rules.Count == 0)
				{
					result.Add(apt);
					// Added dates of a single event are further copies of it.
					foreach (DateTime date in entry.dates)
						result.Add(CopyAt(apt, date, apt.Duration));
					foreach (TimePeriod period in entry.periods)
						result.Add(CopyAt(apt, period.Start, period.End - period.Start));
					continue;
				}
				for (int i = 0; i < entry.rules.Count; i++)
				{
					Appointment series = apt;
					// The first rule uses the read appointment itself, keeping its UID-based id;
					// each further rule gets a copy with a new id so the series do not collide in
					// the storage.
					if (i > 0)
					{
						series = CopyAt(apt, apt.Start, apt.Duration);
						series.Id = Guid.NewGuid();
					}
					ApplyRule(series, entry.rules[i], entry);
					// Changed instances are attached to the first series only.
					if (i == 0)
					{
						foreach (KeyValuePair<Appointment, CalendarEntry> instance in _instances)
						{
							if (instance.Value.uid == entry.uid)
								AddInstance(series, instance.Key, instance.Value);
						}
					}
					result.Add(series);
				}
			}
			return result;
		}

		private static Appointment CopyAt(Appointment apt, DateTime start, TimeSpan duration)
		{
			Appointment copy = new Appointment(start, duration);
			copy.CopyFrom(apt, false);
			// At is applied after CopyFrom so the copy ends up at the requested start and duration
			// whatever CopyFrom copied.
			return At(copy, start, duration);
		}

		private static Appointment At(Appointment apt, DateTime start, TimeSpan duration)
		{
			apt.Start = start;
			apt.Duration = duration;
			return apt;
		}

		private void ApplyRule(Appointment series, RecurrenceRule rule, CalendarEntry entry)
		{
			DateTime start = series.Start;
			RecurrencePattern pattern = series.GetRecurrencePattern();
			pattern.RecurrenceType = rule.type;
			pattern.Interval = rule.interval;
			pattern.Instance = rule.weekOfMonth;
			// Parts the rule leaves out come from the start: a weekly rule without BYDAY that
			// starts on a Wednesday recurs on Wednesdays.
			pattern.DayOfWeekMask = rule.weekDays != WeekDaysEnum.None ? rule.weekDays : RecurrenceRuleCodec.ToWeekDaysEnum(start.DayOfWeek);
			pattern.DayOfMonth = rule.dayOfMonth != 0 ? rule.dayOfMonth : start.Day;
			pattern.MonthOfYear = rule.month != 0 ? rule.month : start.Month;
			pattern.PatternStartDate = start.Date;
			// COUNT takes precedence over UNTIL; with neither, the pattern's end settings are left
			// unchanged.
			if (rule.count > 0)
				pattern.Occurrences = rule.count;
			else if (!rule.noEnd)
				pattern.PatternEndDate = rule.dateEnd;

			// Excluded dates are the EXDATE dates, the starts of EXDATE periods and every day an
			// EXRULE matches.
			List<DateTime> excluded = new List<DateTime>(entry.exceptionDates);
			foreach (TimePeriod period in entry.exceptionPeriods)
				excluded.Add(period.Start);
			foreach (RecurrenceRule exceptionRule in entry.exceptionRules)
			{
				CalendarInfo info = pattern.Info;
				// Each exclusion rule is tested day by day from the series start up to the
				// calendar's last date, or the pattern end date when it has one.
				for (DateTime d = start.Date; d <= info.LastDate && (pattern.NoEndDate || d <= pattern.PatternEndDate); d = d.AddDays(1))
				{
					if (exceptionRule.Contains(d, info))
						excluded.Add(d);
				}
			}
			// Excluded dates are removed before the RDATE dates are added as exceptions, which get
			// the series duration or the period's length.
			foreach (DateTime date in excluded)
				pattern.RemoveOccurrence(series.CreateOccurrence(date, RecurrenceStateEnum.Removed));
			foreach (DateTime date in entry.dates)
				pattern.AddException(At(series.CreateOccurrence(date, RecurrenceStateEnum.Exception), date, series.Duration));
			foreach (TimePeriod period in entry.periods)
				pattern.AddException(At(series.CreateOccurrence(period.Start, RecurrenceStateEnum.Exception), period.Start, period.End - period.Start));
		}

		/// <summary>
		/// A changed instance replaces the occurrence of its RECURRENCE-ID; a cancelled one removes it.
		/// </summary>
		private void AddInstance(Appointment series, Appointment instance, CalendarEntry entry)
		{
			RecurrencePattern pattern = series.GetRecurrencePattern();
			DateTime original = _recurrenceIds[instance];
			// Status 3 is CANCELLED, so the original occurrence is removed instead of replaced.
			if (entry.status == 3)
			{
				pattern.RemoveOccurrence(series.CreateOccurrence(original, RecurrenceStateEnum.Removed));
				return;
			}
			// The occurrence is created at the original date first, then the instance's values are
			// copied onto it, so the new time and text come from the instance.
			Appointment exception = series.CreateOccurrence(original, RecurrenceStateEnum.Exception);
			exception.CopyFrom(instance, false);
			pattern.AddException(exception);
		}

		private static bool TryParseGuid(string value, out Guid id)
		{
			try
			{
				// The Guid constructor throws FormatException on text that is no GUID, which is
				// turned into false here.
				id = new Guid(value);
				return true;
			}
			catch (FormatException)
			{
				id = Guid.Empty;
				return false;
			}
		}

		/// <summary>
		/// Finds the item with the id, else with the text (ignoring case); a new item is added to
		/// the storage when there is none.
		/// </summary>
		private static T Find<T>(MappingCollectionBase<T> items, Guid id, string text) where T : BaseObject, new()
		{
			// An id is looked up first; Guid.Empty skips straight to matching the text.
			T found = id == Guid.Empty ? null : items[id];
			if (found != null)
				return found;
			foreach (T item in items)
			{
				if (string.Equals(item.Text, text, StringComparison.OrdinalIgnoreCase))
					return item;
			}
			// A new item is added to the storage's collection, with the id when one was given, so
			// later events that name it find the same item.
			T created = new T();
			created.Text = text;
			created.MenuCaption = text;
			if (id != Guid.Empty)
				created.Id = id;
			items.Add(created);
			return created;
		}

		/// <summary>
		/// Reads an "id:text" value as written for labels and statuses.
		/// </summary>
		private static T FindById<T>(MappingCollectionBase<T> items, string value) where T : BaseObject, new()
		{
			int colon = value.IndexOf(':');
			Guid id;
			// Without a colon or with an unparsable id, the whole value is used as the text:
			// "Busy" finds or creates an item named "Busy".
			if (colon < 0 || !TryParseGuid(value.Substring(0, colon), out id))
				return Find(items, Guid.Empty, value);
			return Find(items, id, value.Substring(colon + 1));
		}

		/// <summary>
		/// Splits a comma-separated text list; escaped commas stay in their item.
		/// </summary>
		private static List<string> SplitList(string value)
		{
			List<string> items = new List<string>();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				// An escaped character is kept with its backslash so "\," does not split;
				// unescaping happens per item. "A\,B,C" gives "A,B" and "C".
				if (value[i] == '\\' && i + 1 < value.Length)
					sb.Append(value[i]).Append(value[++i]);
				else if (value[i] == ',')
				{
					items.Add(UnescapeText(sb.ToString()).Trim());
					sb.Length = 0;
				}
				else
					sb.Append(value[i]);
			}
			items.Add(UnescapeText(sb.ToString()).Trim());
			// Empty items, such as from ",," or a trailing comma, are dropped.
			items.RemoveAll(string.IsNullOrEmpty);
			return items;
		}

		/// <summary>
		/// Undoes <see cref="CalendarFormat.EscapeText"/>.
		/// </summary>
		internal static string UnescapeText(string value)
		{
			StringBuilder sb = new StringBuilder(value.Length);
			for (int i = 0; i < value.Length; i++)
			{
				// A backslash at the very end has nothing to escape and is kept as it is.
				if (value[i] != '\\' || i + 1 == value.Length)
				{
					sb.Append(value[i]);
					continue;
				}
				char next = value[++i];
				// "\n" and "\N" become a line feed and "\r" a carriage return; any other escaped
				// character stands for itself, so "\;" gives ";" and "\\" gives one backslash.
				sb.Append(next == 'n' || next == 'N' ? '\n' : next == 'r' ? '\r' : next);
			}
			return sb.ToString();
		}
	}
}
