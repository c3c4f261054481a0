/*
 * Covers the scheduling rules the chart depends on. ScheduleSettings turns dates and day counts
 * into working days, skipping weekends and holiday exceptions and counting worked exceptions. A
 * Task in a project with Schedule set keeps Start, Finish and Duration consistent under those
 * days, including after a save and load. The tests also check how AdvancedFilter joins its
 * conditions, whether DateRangeFilter matches, and that GroupDefinition.BuildRows puts a header
 * row before each group. Every test builds its own objects, so no state is shared between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.GanttView;
using C1.WPF.GanttView;
using Xunit;

namespace GanttView.Tests
{
    /// <summary>
    /// The rules the chart's drags, filters and groups run on: working-day arithmetic, filter
    /// conditions and group rows.
    /// </summary>
    public class ScheduleRulesTests
    {
        [Fact]
        public void WorkingDaysSkipWeekendsAndHolidaysButCountWorkingExceptions()
        {
            var schedule = new ScheduleSettings();
            // Friday 2024-03-08 is a holiday; Saturday 2024-03-16 is worked.
            schedule.CalendarExceptions.Add(new CalendarException { StartDate = new DateTime(2024, 3, 8), FinishDate = new DateTime(2024, 3, 8) });
            // Workday = true makes the exception a worked day instead of a day off.
            schedule.CalendarExceptions.Add(new CalendarException { StartDate = new DateTime(2024, 3, 16), FinishDate = new DateTime(2024, 3, 16), Workday = true });

            // Thursday + 2 working days: Thursday, (Friday off, weekend off) Monday -> ends Tuesday 0:00.
            Assert.Equal(new DateTime(2024, 3, 12), schedule.AddWorkingDays(new DateTime(2024, 3, 7), 2));
            // Monday 11 to Monday 18 counts Monday to Friday (5) plus the worked Saturday 16 (1) =
            // 6; the end date itself is not counted, or the result would be 7.
            Assert.Equal(6, schedule.WorkingDays(new DateTime(2024, 3, 11), new DateTime(2024, 3, 18)));
            // The null cast selects the overload that takes a CustomCalendar, so only the
            // schedule's own weekends and exceptions apply.
            Assert.True(schedule.IsNonworking(new DateTime(2024, 3, 9), (CustomCalendar)null));
            // Two days become 16 hours, which is 8 hours per day under default settings.
            Assert.Equal(16, schedule.FromDays(2, DurationUnits.Hours));
        }

        [Fact]
        public void DurationsCountTheWorkingDaysOfTheProjectsScheduleSettings()
        {
            // Setting Schedule makes this project's tasks count working days, not calendar days.
            var project = new Project { Schedule = new ScheduleSettings() };
            var task = new Task { Name = "Design" };
            project.Tasks.Add(task);

            // Thursday + 3 working days: Thursday, Friday, (weekend off) Monday -> ends Tuesday 0:00.
            task.Start = new DateTime(2024, 1, 4);
            task.Duration = 3;
            Assert.Equal(new DateTime(2024, 1, 9), task.Finish);

            // A drag sets the start, then the working-day finish: the duration stays 3 days.
            task.Start = new DateTime(2024, 1, 5);
            // Setting Finish after Start makes the task derive Duration from the two. Friday 5 to
            // Wednesday 10 at 0:00 covers Friday, Monday and Tuesday, which is 3 working days.
            task.Finish = new DateTime(2024, 1, 10);
            Assert.Equal(3, task.Duration);

            // Loaded into a project with the same settings, the task keeps its working-day duration.
            var stream = new System.IO.MemoryStream();
            ProjectXml.Save(project, project.Schedule, stream);
            stream.Position = 0;
            // The loaded project shares the same settings object, so Load converts the saved dates
            // back with identical working days.
            var loaded = new Project { Schedule = project.Schedule };
            ProjectXml.Load(loaded, loaded.Schedule, stream);
            Assert.Equal(3, loaded.Tasks[0].Duration);
        }

        [Fact]
        public void AdvancedFilterJoinsConditionsWithAndOr()
        {
            var late = new Task { Name = "Late work", Start = new DateTime(2024, 1, 1), Duration = 5, PercentComplete = 0.2 };
            var done = new Task { Name = "Done work", Start = new DateTime(2024, 1, 1), Duration = 1, PercentComplete = 1 };
            var other = new Task { Name = "Review", Start = new DateTime(2024, 1, 1), Duration = 0 };
            var filter = new AdvancedFilter();
            // The first two conditions must both hold, and the third, marked Or, joins that
            // result. Late matches through the first two (20% < 50). Review fails on its name but
            // matches through Duration 0. Done fails all three: its PercentComplete of 1 is
            // compared as 100 against 50, and its duration is 1, not 0.
            filter.InitCustomFilter("f", new List<ConditionTaskFilter>
            {
                new ConditionTaskFilter { FilterField = FilterField.Name, TestOperator = FilterOperator.Contains, Value = "work" },
                new ConditionTaskFilter { FilterField = FilterField.PercentComplete, TestOperator = FilterOperator.IsLessThan, Value = "50" },
                new ConditionTaskFilter { FilterField = FilterField.Duration, TestOperator = FilterOperator.Equals, Value = "0", Or = true }
            });

            Assert.True(filter.IsMatch(late));
            Assert.False(filter.IsMatch(done));
            Assert.True(filter.IsMatch(other));

            // Late starts on January 1, before the range, yet matches because its five-day span
            // reaches into it; the one-day task does not reach January 4.
            var range = new DateRangeFilter { StartRange = new DateTime(2024, 1, 4), EndRange = new DateTime(2024, 1, 10) };
            Assert.True(range.IsMatch(late));
            Assert.False(range.IsMatch(done));
        }

        [Fact]
        public void GroupingPutsAHeaderRowBeforeEachGroupInOrder()
        {
            var a = new Task { Name = "a", Mode = TaskMode.Manual };
            var b = new Task { Name = "b" };
            var c = new Task { Name = "c", Mode = TaskMode.Manual };
            var definition = new GroupDefinition { Groups = new List<BaseGroup> { new TaskModeGroup(false) } };

            // Each group gets a header row followed by its tasks in their original order. The
            // manual group comes first and collects a and c even though b sits between them, so
            // the result is 2 headers plus 3 tasks, 5 rows.
            var rows = definition.BuildRows(new List<Task> { a, b, c });

            Assert.Equal(5, rows.Count);
            Assert.IsType<SummaryTask2>(rows[0]);
            // The header row's Name is the group's display text.
            Assert.Equal("Manually Scheduled", rows[0].Name);
            Assert.Equal(new BaseTask[] { a, c }, rows.Skip(1).Take(2).ToArray());
            Assert.IsType<SummaryTask2>(rows[3]);
            Assert.Same(b, rows[4]);
        }
    }
}
