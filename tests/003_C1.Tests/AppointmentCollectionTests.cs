/*
 * Checks how an appointment collection expands recurring series into occurrences within a period,
 * how editing or deleting one occurrence changes the series, and how conflicts are found. Each
 * test builds storage through NewStorage, adds a series and shapes it through its recurrence
 * pattern before querying. ToArray gives this and other test classes a plain array from an
 * AppointmentList.
 */
using System;
using C1.Schedule;
using Xunit;

namespace C1.Schedule.Tests
{
    public class AppointmentCollectionTests
    {
        /// <summary>
        /// Storage covering 2024 with weeks starting on Monday; every period queried here falls
        /// inside that span.
        /// </summary>
        private static C1ScheduleStorage NewStorage()
        {
            var storage = new C1ScheduleStorage();
            storage.Info.FirstDate = new DateTime(2024, 1, 1);
            storage.Info.LastDate = new DateTime(2024, 12, 31);
            storage.Info.WeekStart = DayOfWeek.Monday;
            return storage;
        }

        [Fact]
        public void RecurringSeriesGivesOccurrencesAndConflicts()
        {
            var storage = NewStorage();
            var appointments = storage.AppointmentStorage.Appointments;
            // Monday 1 Jan 2024, 9:00-10:00, every Monday and Wednesday, five times.
            var series = appointments.Add(new DateTime(2024, 1, 1, 9, 0, 0), TimeSpan.FromHours(1), "Standup");
            var pattern = series.GetRecurrencePattern();
            pattern.DayOfWeekMask = WeekDaysEnum.Monday | WeekDaysEnum.Wednesday;
            pattern.Occurrences = 5;

            var list = appointments.GetOccurrences(new DateTime(2024, 1, 1), new DateTime(2024, 2, 1));
            list.Sort();
            // 1 January 2024 is a Monday, so Monday and Wednesday five times gives the 1st, 3rd,
            // 8th, 10th and 15th; the list is sorted first so the order can be compared.
            Assert.Equal(new[] { 1, 3, 8, 10, 15 }, Array.ConvertAll(ToArray(list), a => a.Start.Day));
            Assert.All(list, a => Assert.Equal(RecurrenceStateEnum.Occurrence, a.RecurrenceState));
            // The fifth occurrence fixes the pattern's end date at 15 January.
            Assert.Equal(new DateTime(2024, 1, 15), pattern.PatternEndDate);
            Assert.Contains(list[1], storage.Days[new DateTime(2024, 1, 3)].Appointments);

            // 9:30 on the 8th overlaps the occurrence; one starting at 10:00 only touches it.
            var overlapping = appointments.Add(new DateTime(2024, 1, 8, 9, 30, 0), TimeSpan.FromMinutes(15));
            var touching = appointments.Add(new DateTime(2024, 1, 8, 10, 0, 0), TimeSpan.FromMinutes(15));
            // The 9:30–9:45 slot lies inside the 9:00–10:00 occurrence, while 10:00–10:15 starts
            // exactly when the occurrence ends and overlaps neither appointment.
            var conflicts = appointments.GetConflicts(overlapping);
            Assert.Single(conflicts);
            Assert.Equal(new DateTime(2024, 1, 8, 9, 0, 0), conflicts[0].Start);
            Assert.DoesNotContain(touching, conflicts);
            Assert.Empty(appointments.GetConflicts(touching));
        }

        [Fact]
        public void ChangedOccurrenceBecomesExceptionAndDeletedOneIsSkipped()
        {
            var storage = NewStorage();
            var appointments = storage.AppointmentStorage.Appointments;
            var series = appointments.Add(new DateTime(2024, 3, 4, 8, 0, 0), TimeSpan.FromHours(1), "Daily");
            var pattern = series.GetRecurrencePattern();
            pattern.RecurrenceType = RecurrenceTypeEnum.Daily;
            // Daily from the 4th to the 8th gives five occurrences, and the query ends on the 9th
            // so the 8th is included.
            pattern.PatternEndDate = new DateTime(2024, 3, 8);

            var week = ToArray(appointments.GetOccurrences(new DateTime(2024, 3, 4), new DateTime(2024, 3, 9)));
            Assert.Equal(5, week.Length);
            Array.Sort(week, AppointmentComparer.Default);
            // Moving the 5 March occurrence to 14:00 turns it into an exception, and deleting the
            // 6 March one records a removed occurrence.
            week[1].Start = new DateTime(2024, 3, 5, 14, 0, 0);
            week[2].Delete();

            Assert.Equal(RecurrenceStateEnum.Exception, week[1].RecurrenceState);
            Assert.Contains(week[1], pattern.Exceptions);
            Assert.Single(pattern.RemovedOccurrences);
            var after = ToArray(appointments.GetOccurrences(new DateTime(2024, 3, 4), new DateTime(2024, 3, 9)));
            Array.Sort(after, AppointmentComparer.Default);
            // The 6th is gone and the moved 5th keeps its new hour.
            Assert.Equal(new[] { 4, 5, 7, 8 }, Array.ConvertAll(after, a => a.Start.Day));
            Assert.Equal(14, after[1].Start.Hour);
        }

        [Fact]
        public void SeriesOccurrencesStayInTheAskedPeriod()
        {
            var storage = NewStorage();
            var appointments = storage.AppointmentStorage.Appointments;
            var series = appointments.Add(new DateTime(2024, 3, 1, 10, 0, 0), TimeSpan.FromHours(2), "Daily");
            var pattern = series.GetRecurrencePattern();
            pattern.RecurrenceType = RecurrenceTypeEnum.Daily;

            // The walk starts days earlier to catch long occurrences, but the earlier ones are not returned.
            var day = Assert.Single(appointments.GetOccurrences(series, new DateTime(2024, 3, 10), new DateTime(2024, 3, 11)));
            // Daily from 1 March at 10:00 for two hours, so 10 March holds exactly one occurrence.
            Assert.Equal(new DateTime(2024, 3, 10, 10, 0, 0), day.Start);
        }

        internal static Appointment[] ToArray(AppointmentList list)
        {
            // Sized from Count and filled with CopyTo, giving a plain array for sorting and
            // Array.ConvertAll.
            var result = new Appointment[list.Count];
            list.CopyTo(result, 0);
            return result;
        }
    }
}
