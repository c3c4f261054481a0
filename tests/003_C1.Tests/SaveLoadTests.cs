/*
 * Round-trips a filled schedule storage through export and import in both file formats and checks
 * that appointments keep their fields, label, category and status links, reminders and recurrence
 * exceptions. It also checks that a second import of the same bytes updates items rather than
 * adding new ones. Two further tests check that import rejects a binary stream holding other types
 * and an XML document with another root. NewStorage gives every storage the same date bounds,
 * FilledStorage adds the shared content, and AssertSameContent compares a loaded storage against
 * it.
 */
using System;
using System.Drawing;
using System.IO;
using C1.Schedule;
using Xunit;

namespace C1.Schedule.Tests
{
    public class SaveLoadTests
    {
        /// <summary>
        /// The exporting and the importing storages get the same first and last dates, so only the
        /// imported content differs between them.
        /// </summary>
        private static C1ScheduleStorage NewStorage()
        {
            var storage = new C1ScheduleStorage();
            storage.Info.FirstDate = new DateTime(2024, 1, 1);
            storage.Info.LastDate = new DateTime(2024, 12, 31);
            return storage;
        }

        private static C1ScheduleStorage FilledStorage()
        {
            var storage = NewStorage();
            var label = new Label("Important") { Color = Color.FromArgb(255, 200, 10, 10) };
            var category = new Category("Business");
            storage.LabelStorage.Labels.Add(label);
            storage.CategoryStorage.Categories.Add(category);
            storage.StatusStorage.Statuses.Add(new Status(StatusTypeEnum.Busy, "Busy"));
            var appointments = storage.AppointmentStorage.Appointments;
            // The subject holds XML-special characters and the body a line break, so the XML
            // format has to escape and restore both.
            var single = appointments.Add(new DateTime(2024, 5, 2, 13, 0, 0), TimeSpan.FromMinutes(45), "Review <draft> & notes");
            single.Label = label;
            single.Body = "first line\nsecond line";
            single.Categories.Add(category);
            single.BusyStatus = storage.StatusStorage.Statuses[0];
            single.ReminderSet = true;
            var series = appointments.Add(new DateTime(2024, 5, 6, 9, 0, 0), TimeSpan.FromHours(1), "Weekly");
            var pattern = series.GetRecurrencePattern();
            // With three occurrences the series yields starts on the 6th, 13th and 20th, which
            // AssertSameContent expects after loading.
            pattern.Occurrences = 3;
            var occurrences = AppointmentCollectionTests.ToArray(appointments.GetOccurrences(series, new DateTime(2024, 5, 1), new DateTime(2024, 6, 1)));
            Array.Sort(occurrences, AppointmentComparer.Default);
            // Editing one occurrence turns it into an exception, and the loaded copy must keep
            // both that state and the new subject.
            occurrences[1].Subject = "Moved";
            return storage;
        }

        private static void AssertSameContent(C1ScheduleStorage source, C1ScheduleStorage loaded)
        {
            var appointments = loaded.AppointmentStorage.Appointments;
            Assert.Equal(2, appointments.Count);
            // Items are looked up by the source's ids, so this also shows that ids survive the
            // round trip.
            var single = appointments[source.AppointmentStorage.Appointments[0].Id];
            Assert.Equal("Review <draft> & notes", single.Subject);
            // End is Start plus the 45-minute duration, so 13:00 becomes 13:45.
            Assert.Equal(new DateTime(2024, 5, 2, 13, 45, 0), single.End);
            Assert.Equal("first line\nsecond line", single.Body);
            // Assert.Same shows that the label is resolved to the loaded storage's own label
            // object rather than to a separate copy.
            Assert.Same(loaded.LabelStorage.Labels[0], single.Label);
            Assert.Equal(Color.FromArgb(255, 200, 10, 10).ToArgb(), single.Label.Color.ToArgb());
            Assert.Same(loaded.CategoryStorage.Categories[0], Assert.Single(single.Categories));
            Assert.Equal(StatusTypeEnum.Busy, single.BusyStatus.StatusType);
            Assert.True(single.ReminderSet);
            Assert.Contains(single.Reminder, loaded.Reminders);

            var series = appointments[source.AppointmentStorage.Appointments[1].Id];
            Assert.Equal(RecurrenceStateEnum.Master, series.RecurrenceState);
            // The window begins a day before the first occurrence and covers all three, so any
            // lost or duplicated occurrence would change the list of days.
            var occurrences = AppointmentCollectionTests.ToArray(appointments.GetOccurrences(new DateTime(2024, 5, 5), new DateTime(2024, 6, 1)));
            Array.Sort(occurrences, AppointmentComparer.Default);
            Assert.Equal(new[] { 6, 13, 20 }, Array.ConvertAll(occurrences, a => a.Start.Day));
            Assert.Equal("Moved", occurrences[1].Subject);
            Assert.Equal(RecurrenceStateEnum.Exception, occurrences[1].RecurrenceState);
        }

        [Theory]
        [InlineData(FileFormatEnum.XML)]
        [InlineData(FileFormatEnum.Binary)]
        public void ExportAndImportKeepAppointmentsAndLookups(FileFormatEnum format)
        {
            var source = FilledStorage();
            var stream = new MemoryStream();
            source.Export(stream, format);

            var loaded = NewStorage();
            loaded.Import(new MemoryStream(stream.ToArray()), format);
            AssertSameContent(source, loaded);

            // Loading the same file again updates the items with the same ids instead of adding.
            loaded.Import(new MemoryStream(stream.ToArray()), format);
            Assert.Equal(2, loaded.AppointmentStorage.Appointments.Count);
            Assert.Single(loaded.LabelStorage.Labels);
        }

        [Fact]
        public void BinaryFileHoldingOtherTypesIsRejected()
        {
            var stream = new MemoryStream();
            // A serialized Version array is valid binary-formatter data but not schedule content,
            // and Import is expected to throw SerializationException for it.
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new[] { new Version(1, 2) });
            var loaded = NewStorage();
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => loaded.Import(new MemoryStream(stream.ToArray()), FileFormatEnum.Binary));
        }

        [Fact]
        public void XmlWithoutScheduleRootIsRejected()
        {
            var loaded = NewStorage();
            // This is well-formed XML whose root is another element, and the error message names
            // the node that was looked for.
            var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<Other/>"));
            var error = Assert.Throws<ApplicationException>(() => loaded.Import(stream, FileFormatEnum.XML));
            Assert.Equal("Cannot find C1Schedule node.", error.Message);
        }
    }
}
