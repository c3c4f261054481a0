/*
 * Checks that a project written by ProjectXml.Save into a memory stream comes back through
 * ProjectXml.Load into a fresh Project and ScheduleSettings with the same dates, hours per day,
 * calendar exception, resource, task fields, custom calendar and predecessor link. The calendar
 * and the link must come back as references to the loaded objects, not only as equal values. The
 * second test gives Load a bare Project root element in the project namespace and expects a
 * FormatException instead of an empty project.
 */
using System;
using System.IO;
using System.Linq;
using C1.GanttView;
using C1.WPF.GanttView;
using Xunit;

namespace GanttView.Tests
{
    /// <summary>
    /// Save and load of a project as XML (the toolbar's Save and Load run these on the view's project).
    /// </summary>
    public class ProjectXmlTests
    {
        [Fact]
        public void SavedProjectLoadsBackWithTasksLinksResourcesAndCalendars()
        {
            var project = new Project { StartDate = new DateTime(2024, 3, 4) };
            var schedule = new ScheduleSettings { HoursPerDay = 7.5 };
            var calendar = new CustomCalendar { Name = "Night shift" };
            schedule.CustomCalendars.Add(calendar);
            schedule.CalendarExceptions.Add(new CalendarException { Name = "Holiday", StartDate = new DateTime(2024, 3, 8), FinishDate = new DateTime(2024, 3, 8) });
            project.Resources.Add(new Resource { ID = 1, Name = "Ann", Cost = 12.5 });
            var design = new Task { Name = "Design", Start = new DateTime(2024, 3, 4), Duration = 2, PercentComplete = 0.5, ResourceNames = "Ann", Calendar = calendar };
            var build = new Task { Name = "Build", Start = new DateTime(2024, 3, 6), Duration = 3, OutlineLevel = 2, Deadline = new DateTime(2024, 3, 20), Notes = "first pass" };
            project.Tasks.Add(design);
            project.Tasks.Add(build);
            build.Predecessors.Add(new Predecessor(design.ID, PredecessorType.StartToStart, 1));

            var stream = new MemoryStream();
            ProjectXml.Save(project, schedule, stream);
            // Save leaves the position at the end of the written data, so the stream is rewound or
            // Load would start reading past it.
            stream.Position = 0;
            var loaded = new Project();
            var loadedSchedule = new ScheduleSettings();
            ProjectXml.Load(loaded, loadedSchedule, stream);

            Assert.Equal(new DateTime(2024, 3, 4), loaded.StartDate);
            Assert.Equal(7.5, loadedSchedule.HoursPerDay);
            Assert.Equal("Holiday", loadedSchedule.CalendarExceptions.Single().Name);
            Assert.Equal("Ann", loaded.Resources.Single().Name);
            Assert.Equal(new[] { "Design", "Build" }, loaded.Tasks.Select(t => t.Name).ToArray());
            var first = loaded.Tasks[0];
            // Design starts Monday 2024-03-04 with a duration of 2, so Monday and Tuesday are
            // worked and the finish is Wednesday 2024-03-06 at 0:00; the finish is derived again
            // after loading, not stored as a fixed value.
            Assert.Equal(new DateTime(2024, 3, 6), first.Finish);
            Assert.Equal(0.5, first.PercentComplete);
            // Same-instance check: the task must point at the calendar object held in
            // loadedSchedule.CustomCalendars, not at a separate copy with the same name.
            Assert.Same(loadedSchedule.CustomCalendars["Night shift"], first.Calendar);
            var second = loaded.Tasks[1];
            Assert.Equal(2, second.OutlineLevel);
            Assert.Equal(new DateTime(2024, 3, 20), second.Deadline);
            Assert.Equal("first pass", second.Notes);
            var link = second.Predecessors.Single();
            Assert.Same(first, link.PredecessorTask);
            Assert.Equal(PredecessorType.StartToStart, link.PredecessorType);
            Assert.Equal(1, link.Lag);
        }

        [Fact]
        public void LoadRejectsAFileThatIsNotASavedProject()
        {
            // A root element with no content; the test expects Load to throw instead of leaving
            // the project empty.
            var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<Project xmlns=\"http://schemas.microsoft.com/project\" />"));
            Assert.Throws<FormatException>(() => ProjectXml.Load(new Project(), new ScheduleSettings(), stream));
        }
    }
}
