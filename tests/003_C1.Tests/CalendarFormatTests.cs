/*
 * Checks the iCalendar text the schedule writes and parses. It covers a single event with its rule
 * and moved occurrence, a rule's round trip through RecurrenceRuleCodec, the limits of rule
 * parsing, period lists, imported time zones and line folding in a full export. Writing goes
 * through a StreamWriter over a MemoryStream, which is flushed, decoded as UTF-8 and split into
 * lines. Expected times are built from local DateTimes and converted, so the checks hold in
 * whatever time zone the machine uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using C1.Schedule;
using Xunit;

namespace C1.Schedule.Tests
{
    public class CalendarFormatTests
    {
        /// <summary>
        /// Formats a local time as an iCalendar UTC value: the converted date and time in
        /// yyyyMMddTHHmmss form followed by Z.
        /// </summary>
        private static string Utc(DateTime local)
        {
            return local.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss") + "Z";
        }

        private static string[] WriteEvent(Appointment apt)
        {
            var stream = new MemoryStream();
            var sw = new StreamWriter(stream);
            CalendarFormat.WriteEvent(sw, apt);
            // The writer buffers, so without Flush the stream could still be empty.
            sw.Flush();
            // Carriage returns are removed and a leading byte-order mark trimmed so lines compare
            // as plain strings; empty entries are dropped.
            return Encoding.UTF8.GetString(stream.ToArray()).Replace("\r", "").TrimStart('\uFEFF').Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void RecurringEventIsWrittenWithRuleAndMovedOccurrence()
        {
            var storage = new C1ScheduleStorage();
            storage.Info.FirstDate = new DateTime(2024, 1, 1);
            storage.Info.LastDate = new DateTime(2024, 12, 31);
            var category = new Category("Team");
            storage.CategoryStorage.Categories.Add(category);
            var appointments = storage.AppointmentStorage.Appointments;
            // 6 May 2024 is a Monday; no recurrence type is set, and the expected rule is weekly
            // on Monday for three occurrences, 6, 13 and 20 May.
            var series = appointments.Add(new DateTime(2024, 5, 6, 9, 0, 0), TimeSpan.FromHours(1), "Sync, weekly; short");
            series.Categories.Add(category);
            series.Importance = ImportanceEnum.High;
            series.Private = true;
            var pattern = series.GetRecurrencePattern();
            pattern.Occurrences = 3;
            var occurrences = AppointmentCollectionTests.ToArray(appointments.GetOccurrences(series, new DateTime(2024, 5, 1), new DateTime(2024, 6, 1)));
            Array.Sort(occurrences, AppointmentComparer.Default);
            // Moving the 13 May occurrence from 9:00 to 11:00 must produce an EXDATE at the
            // original local time and an RDATE at the new one, both tagged with the local zone id.
            occurrences[1].Start = new DateTime(2024, 5, 13, 11, 0, 0);

            var lines = WriteEvent(series);
            string zone = CalendarFormat.LocalTimeZoneId;
            Assert.Equal("BEGIN:VEVENT", lines[0]);
            Assert.Contains("UID:" + series.Id + "@calendar.example", lines);
            Assert.Contains("DTSTART:" + Utc(new DateTime(2024, 5, 6, 9, 0, 0)), lines);
            Assert.Contains("DTEND:" + Utc(new DateTime(2024, 5, 6, 10, 0, 0)), lines);
            // The comma and semicolon in the subject are backslash-escaped, as iCalendar text
            // requires.
            Assert.Contains(@"SUMMARY:Sync\, weekly\; short", lines);
            Assert.Contains("CLASS:PRIVATE", lines);
            Assert.Contains("CATEGORIES:Team", lines);
            // High importance is written as priority 1.
            Assert.Contains("PRIORITY:1", lines);
            Assert.Contains("RRULE:FREQ=WEEKLY;BYDAY=MO;COUNT=3", lines);
            Assert.Contains("EXDATE;TZID=" + zone + ":20240513T090000", lines);
            Assert.Contains("RDATE;TZID=" + zone + ":20240513T110000", lines);
            Assert.Equal("END:VEVENT", lines[lines.Length - 1]);
        }

        [Fact]
        public void WrittenRuleParsesBackToTheSameRule()
        {
            // 9 January 2024 is the second Tuesday of its month, which the MonthlyNth pattern
            // below repeats every two months until the end of 2024.
            var apt = new Appointment(new DateTime(2024, 1, 9, 8, 0, 0), TimeSpan.FromHours(1));
            var pattern = apt.GetRecurrencePattern();
            pattern.RecurrenceType = RecurrenceTypeEnum.MonthlyNth;
            pattern.Instance = WeekOfMonthEnum.Second;
            pattern.DayOfWeekMask = WeekDaysEnum.Tuesday;
            pattern.Interval = 2;
            pattern.PatternEndDate = new DateTime(2024, 12, 31);

            var stream = new MemoryStream();
            var sw = new StreamWriter(stream);
            RecurrenceRuleCodec.WriteRule(sw, pattern);
            sw.Flush();
            string line = Encoding.UTF8.GetString(stream.ToArray()).Trim().TrimStart('\uFEFF');
            // The second Tuesday becomes BYSETPOS=2 with BYDAY=TU, and the end date is written
            // without a Z.
            Assert.Equal("RRULE:FREQ=MONTHLY;BYSETPOS=2;BYDAY=TU;INTERVAL=2;UNTIL=20241231T000000", line);

            var rules = new List<RecurrenceRule>();
            // Parse takes the rule text after the RRULE: prefix and appends the records it builds
            // to the list.
            Assert.True(RecurrenceRuleCodec.Parse(line.Substring("RRULE:".Length), rules));
            var rule = Assert.Single(rules);
            Assert.Equal(RecurrenceTypeEnum.MonthlyNth, rule.type);
            Assert.Equal(WeekOfMonthEnum.Second, rule.weekOfMonth);
            Assert.Equal(WeekDaysEnum.Tuesday, rule.weekDays);
            Assert.Equal(2, rule.interval);
            Assert.Equal(new DateTime(2024, 12, 31), rule.dateEnd);
        }

        [Fact]
        public void RuleParsingSplitsDaysAndRefusesWhatOneFrequencyCannotHold()
        {
            var rules = new List<RecurrenceRule>();
            // Two days in BYDAY give two records: 1MO comes back as Monthly on Monday, and -1FR as
            // MonthlyNth in the last week.
            Assert.True(RecurrenceRuleCodec.Parse("FREQ=MONTHLY;BYDAY=1MO,-1FR;UNTIL=20240630T000000", rules));
            Assert.Equal(2, rules.Count);
            Assert.Equal(RecurrenceTypeEnum.Monthly, rules[0].type);
            Assert.Equal(WeekDaysEnum.Monday, rules[0].weekDays);
            Assert.Equal(RecurrenceTypeEnum.MonthlyNth, rules[1].type);
            Assert.Equal(WeekOfMonthEnum.Last, rules[1].weekOfMonth);
            // A count cannot be split across the records of several days.
            Assert.False(RecurrenceRuleCodec.Parse("FREQ=MONTHLY;BYDAY=1MO,-1FR;COUNT=4", new List<RecurrenceRule>()));
            // COUNT wins over UNTIL.
            rules.Clear();
            Assert.True(RecurrenceRuleCodec.Parse("FREQ=MONTHLY;BYDAY=1MO;UNTIL=20240630T000000;COUNT=4", rules));
            Assert.Equal(4, rules[0].count);
            Assert.True(rules[0].noEnd);

            // Each of these is refused: BYDAY under a daily frequency, a numbered day under
            // WEEKLY, and the HOURLY frequency.
            Assert.False(RecurrenceRuleCodec.Parse("FREQ=DAILY;BYDAY=MO", new List<RecurrenceRule>()));
            Assert.False(RecurrenceRuleCodec.Parse("FREQ=WEEKLY;BYDAY=2MO", new List<RecurrenceRule>()));
            Assert.False(RecurrenceRuleCodec.Parse("FREQ=HOURLY", new List<RecurrenceRule>()));
        }

        [Fact]
        public void PeriodListSkipsItemsWithoutSlash()
        {
            var periods = new List<TimePeriod>();
            // The first item is a start plus a one-hour duration; the second has no slash, so it
            // is skipped and ParseList returns false while keeping the first.
            Assert.False(TimePeriod.ParseList("20240101T100000Z/PT1H,20240102T100000Z", periods, ""));
            Assert.Equal(TimeSpan.FromHours(1), Assert.Single(periods).End - periods[0].Start);
        }

        [Fact]
        public void ImportedTimeZoneConvertsWithItsDaylightRules()
        {
            const string text =
                "TZID:Test/Central\r\n" +
                "BEGIN:STANDARD\r\nDTSTART:19701025T030000\r\nRRULE:FREQ=YEARLY;BYDAY=-1SU;BYMONTH=10\r\n" +
                "TZOFFSETFROM:+0200\r\nTZOFFSETTO:+0100\r\nEND:STANDARD\r\n" +
                "BEGIN:DAYLIGHT\r\nDTSTART:19700329T020000\r\nRRULE:FREQ=YEARLY;BYDAY=-1SU;BYMONTH=3\r\n" +
                "TZOFFSETFROM:+0100\r\nTZOFFSETTO:+0200\r\nEND:DAYLIGHT\r\n" +
                "END:VTIMEZONE\r\n";
            // KnownZones is static, so the zone is removed first and this parse registers it
            // afresh.
            CalendarTimeZone.KnownZones.Remove("Test/Central");
            var storage = new C1ScheduleStorage();
            // The text begins after BEGIN:VTIMEZONE and runs to END:VTIMEZONE, which is where
            // ParseTimeZone starts reading.
            Assert.True(CalendarTimeZone.ParseTimeZone(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text))), storage));

            var zone = CalendarTimeZone.KnownZones["Test/Central"];
            // July falls in daylight time at +2, so 12:00 becomes 10:00 UTC; December is standard
            // time at +1, giving 11:00, and the result is marked Utc.
            Assert.Equal(new DateTime(2024, 7, 1, 10, 0, 0), zone.ToUtc(new DateTime(2024, 7, 1, 12, 0, 0)));
            Assert.Equal(new DateTime(2024, 12, 1, 11, 0, 0), zone.ToUtc(new DateTime(2024, 12, 1, 12, 0, 0)));
            Assert.Equal(DateTimeKind.Utc, zone.ToUtc(new DateTime(2024, 12, 1, 12, 0, 0)).Kind);
            // In 2027 the last Sunday of March is the 28th, a day earlier in the month than in 1970.
            Assert.Equal(new DateTime(2027, 3, 30, 10, 0, 0), zone.ToUtc(new DateTime(2027, 3, 30, 12, 0, 0)));
            // A time before the zone's first period takes the standard offset.
            Assert.Equal(new DateTime(1960, 1, 1, 12, 0, 0) - zone.StandardOffset, zone.ToUtc(new DateTime(1960, 1, 1, 12, 0, 0)));

            // A zone that ends before END:VTIMEZONE is not registered.
            CalendarTimeZone.KnownZones.Remove("Test/Cut");
            // Without END:VTIMEZONE the parse fails and the zone stays unregistered.
            Assert.False(CalendarTimeZone.ParseTimeZone(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("TZID:Test/Cut\r\n"))), storage));
            Assert.False(CalendarTimeZone.KnownZones.ContainsKey("Test/Cut"));
        }

        [Fact]
        public void StorageExportsFoldedCalendar()
        {
            var storage = new C1ScheduleStorage();
            storage.AppointmentStorage.Appointments.Add(new DateTime(2024, 5, 2, 13, 0, 0), TimeSpan.FromHours(1), new string('x', 100));
            var stream = new MemoryStream();
            storage.Export(stream, FileFormatEnum.iCal);
            var lines = Encoding.UTF8.GetString(stream.ToArray()).Replace("\r", "").TrimStart('\uFEFF').Split('\n');
            Assert.Equal("BEGIN:VCALENDAR", lines[0]);
            Assert.Contains("BEGIN:VTIMEZONE", lines);
            // The 100-character subject is folded: the first line holds SUMMARY: plus 66
            // characters, 74 in all, and the next starts with one space and carries the other 34.
            int summary = Array.IndexOf(lines, "SUMMARY:" + new string('x', 66));
            Assert.True(summary > 0);
            Assert.Equal(" " + new string('x', 34), lines[summary + 1]);
            Assert.Contains("END:VCALENDAR", lines);
        }
    }
}
