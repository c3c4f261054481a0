/*
 * Checks importing iCalendar streams into storage. The cases are a calendar with its own time
 * zone, recurrence rule, excluded date, alarm and changed instance; an export read back into new
 * storage; and a stream with no calendar in it. Zone definitions land in the static
 * CalendarTimeZone.KnownZones table, so a test clears its zone id before importing and parallel
 * runs are switched off below.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using C1.Schedule;
using Xunit;

// The calendar's time zones are kept in one static table (CalendarTimeZone.KnownZones), as the program uses
// them from one thread: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace C1.Schedule.Tests
{
    public class CalendarImportTests
    {
        [Fact]
        public void CalendarWithZoneRuleExclusionsAndChangedInstanceIsImported()
        {
            const string text =
                "BEGIN:VCALENDAR\r\nVERSION:2.0\r\n" +
                "BEGIN:VTIMEZONE\r\nTZID:Test/Plus2\r\n" +
                "BEGIN:STANDARD\r\nDTSTART:19700101T000000\r\nTZOFFSETFROM:+0200\r\nTZOFFSETTO:+0200\r\nEND:STANDARD\r\n" +
                "END:VTIMEZONE\r\n" +
                "BEGIN:VEVENT\r\nUID:1b4e28ba-2fa1-11d2-883f-0016d3cca427@example\r\nSEQUENCE:1\r\n" +
                "DTSTART;TZID=Test/Plus2:20240506T110000\r\nDTEND;TZID=Test/Plus2:20240506T120000\r\n" +
                "SUMMARY:Planning\\, team\r\nCATEGORIES:Work\\,Office,Travel\r\nPRIORITY:9\r\n" +
                "RRULE:FREQ=WEEKLY;BYDAY=MO;COUNT=4\r\n" +
                "EXDATE;TZID=Test/Plus2:20240513T110000\r\n" +
                "BEGIN:VALARM\r\nACTION:DISPLAY\r\nTRIGGER:-PT10M\r\nEND:VALARM\r\n" +
                "END:VEVENT\r\n" +
                "BEGIN:VEVENT\r\nUID:1b4e28ba-2fa1-11d2-883f-0016d3cca427@example\r\n" +
                "RECURRENCE-ID;TZID=Test/Plus2:20240520T110000\r\n" +
                "DTSTART;TZID=Test/Plus2:20240520T150000\r\nDURATION:PT30M\r\nSUMMARY:Planning moved\r\n" +
                "END:VEVENT\r\n" +
                "END:VCALENDAR\r\n";
            // Clears any zone left by another test so the import's own definition is the one used.
            CalendarTimeZone.KnownZones.Remove("Test/Plus2");
            var storage = new C1ScheduleStorage();
            storage.Info.FirstDate = new DateTime(2024, 1, 1);
            storage.Info.LastDate = new DateTime(2024, 12, 31);
            storage.Import(new MemoryStream(Encoding.ASCII.GetBytes(text)), FileFormatEnum.iCal);

            // The second VEVENT shares the UID and has a RECURRENCE-ID, so it changes one
            // occurrence instead of adding an appointment.
            var series = Assert.Single(storage.AppointmentStorage.Appointments);
            Assert.Equal(new Guid("1b4e28ba-2fa1-11d2-883f-0016d3cca427"), series.Id);
            Assert.Equal("Planning, team", series.Subject);
            // 11:00 in the +2 zone is 9:00 UTC, compared as local time.
            Assert.Equal(new DateTime(2024, 5, 6, 9, 0, 0, DateTimeKind.Utc).ToLocalTime(), series.Start);
            Assert.Equal(TimeSpan.FromHours(1), series.Duration);
            // The escaped comma stays inside Work,Office while the plain comma separates Travel,
            // so two categories are created and stored.
            Assert.Equal(new[] { "Work,Office", "Travel" }, series.Categories.Select(c => c.Text).ToArray());
            Assert.Equal(2, storage.CategoryStorage.Categories.Count);
            // PRIORITY 9 maps to Low, and the alarm's -PT10M trigger becomes a ten-minute
            // reminder.
            Assert.Equal(ImportanceEnum.Low, series.Importance);
            Assert.True(series.ReminderSet);
            Assert.Equal(TimeSpan.FromMinutes(10), series.ReminderTimeBeforeStart);

            var occurrences = AppointmentCollectionTests.ToArray(storage.AppointmentStorage.Appointments.GetOccurrences(new DateTime(2024, 5, 1), new DateTime(2024, 7, 1)));
            Array.Sort(occurrences, AppointmentComparer.Default);
            // COUNT=4 gives 6, 13, 20 and 27 May; the EXDATE removes the 13th, and the 20th is the
            // changed instance.
            Assert.Equal(new[] { 6, 20, 27 }, occurrences.Select(a => a.Start.ToUniversalTime().Day).ToArray());
            Assert.Equal("Planning moved", occurrences[1].Subject);
            Assert.Equal(RecurrenceStateEnum.Exception, occurrences[1].RecurrenceState);
            // The new start, 15:00 at +2, is 13:00 UTC, and the 30-minute DURATION replaces the
            // series' hour.
            Assert.Equal(new DateTime(2024, 5, 20, 13, 0, 0), occurrences[1].Start.ToUniversalTime());
            Assert.Equal(TimeSpan.FromMinutes(30), occurrences[1].Duration);
        }

        [Fact]
        public void ExportedCalendarImportsBack()
        {
            var source = new C1ScheduleStorage();
            var label = new Label("Urgent");
            source.LabelStorage.Labels.Add(label);
            var apt = source.AppointmentStorage.Appointments.Add(new DateTime(2024, 5, 2, 13, 0, 0), TimeSpan.FromMinutes(45), "Lunch; with Bob");
            apt.Body = "two\nlines";
            apt.Label = label;
            apt.Private = true;
            apt.ReminderSet = true;
            apt.ReminderTimeBeforeStart = TimeSpan.FromMinutes(10);
            var stream = new MemoryStream();
            // The exported appointment carries a label, a multi-line body, a semicolon in the
            // subject, the private flag and a reminder, and each must come back unchanged.
            source.Export(stream, FileFormatEnum.iCal);
            // The alarm fires before the start, so its trigger is negative.
            Assert.Contains("TRIGGER:-PT0H10M0S", Encoding.UTF8.GetString(stream.ToArray()));

            var loaded = new C1ScheduleStorage();
            loaded.Import(new MemoryStream(stream.ToArray()), FileFormatEnum.iCal);
            var copy = Assert.Single(loaded.AppointmentStorage.Appointments);
            // The Id round-trips through the UID, and the label is matched by both Id and text.
            Assert.Equal(apt.Id, copy.Id);
            Assert.Equal("Lunch; with Bob", copy.Subject);
            Assert.Equal("two\nlines", copy.Body);
            Assert.Equal(apt.Start, copy.Start);
            Assert.Equal(apt.End, copy.End);
            Assert.True(copy.Private);
            Assert.Equal(TimeSpan.FromMinutes(10), copy.ReminderTimeBeforeStart);
            Assert.Equal(label.Id, copy.Label.Id);
            Assert.Equal("Urgent", copy.Label.Text);
        }

        [Fact]
        public void StreamWithoutCalendarIsRejected()
        {
            var storage = new C1ScheduleStorage();
            // The stream holds only a VCARD with no VCALENDAR, so Import throws
            // InvalidDataException.
            Assert.Throws<InvalidDataException>(() => storage.Import(new MemoryStream(Encoding.ASCII.GetBytes("BEGIN:VCARD\r\nEND:VCARD\r\n")), FileFormatEnum.iCal));
        }
    }
}
