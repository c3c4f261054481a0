/*
 * Checks MsProjectXml against a Project. Import maps tasks, durations with their units, percent
 * complete, manual mode, constraints, deadlines, predecessor links and resource assignments onto
 * the model. Export followed by Import must give the same values back. A document that is not MS
 * Project XML makes Import throw FormatException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using C1.GanttView;
using C1.WPF.GanttView;
using Xunit;

namespace GanttView.Tests
{
    /// <summary>
    /// Import and export of MS Project XML (the toolbar's Import and Export run these on the view's project).
    /// </summary>
    public class MsProjectXmlTests
    {
        /// <summary>
        /// The task and resource with UID 0 are not imported. Pour links to Plan through
        /// PredecessorUID 10, and the assignment ties task UID 11 to resource UID 5.
        /// </summary>
        private const string Sample = @"<?xml version=""1.0""?>
<Project xmlns=""http://schemas.microsoft.com/project"">
  <ScheduleFromStart>1</ScheduleFromStart>
  <StartDate>2024-05-06T08:00:00</StartDate>
  <FinishDate>2024-05-17T17:00:00</FinishDate>
  <Tasks>
    <Task><UID>0</UID><ID>0</ID><Name>Summary</Name><OutlineLevel>0</OutlineLevel></Task>
    <Task><UID>10</UID><ID>1</ID><Name>Plan</Name><OutlineLevel>1</OutlineLevel><Start>2024-05-06T08:00:00</Start><Finish>2024-05-07T17:00:00</Finish>
      <Duration>PT16H0M0S</Duration><DurationFormat>7</DurationFormat><PercentComplete>100</PercentComplete></Task>
    <Task><UID>11</UID><ID>2</ID><Name>Pour</Name><OutlineLevel>2</OutlineLevel><Manual>1</Manual><Start>2024-05-08T08:00:00</Start><Finish>2024-05-08T12:00:00</Finish>
      <Duration>PT4H0M0S</Duration><DurationFormat>5</DurationFormat><ConstraintType>4</ConstraintType><ConstraintDate>2024-05-08T08:00:00</ConstraintDate>
      <Deadline>2024-05-10T17:00:00</Deadline>
      <PredecessorLink><PredecessorUID>10</PredecessorUID><Type>3</Type><LinkLag>4800</LinkLag></PredecessorLink></Task>
  </Tasks>
  <Resources><Resource><UID>0</UID><ID>0</ID></Resource><Resource><UID>5</UID><ID>1</ID><Name>Crew</Name></Resource></Resources>
  <Assignments><Assignment><UID>1</UID><TaskUID>11</TaskUID><ResourceUID>5</ResourceUID></Assignment></Assignments>
</Project>";

        [Fact]
        public void ImportReadsTasksLinksConstraintsAndAssignments()
        {
            var project = new Project();
            project.Tasks.Add(new Task { Name = "old" });
            // The true argument replaces what the project holds, so the "old" task does not
            // survive the import.
            MsProjectXml.Import(project, new MemoryStream(Encoding.UTF8.GetBytes(Sample)), true);

            Assert.Equal(new[] { "Plan", "Pour" }, project.Tasks.Select(t => t.Name).ToArray());
            var plan = project.Tasks[0];
            var pour = project.Tasks[1];
            // PT16H0M0S with DurationFormat 7 becomes 2 days, which means 8 working hours per day.
            Assert.Equal(2, plan.Duration);
            Assert.Equal(DurationUnits.Days, plan.DurationUnits);
            // PercentComplete 100 becomes the fraction 1.0.
            Assert.Equal(1.0, plan.PercentComplete);
            Assert.Equal(TaskMode.Manual, pour.Mode);
            Assert.Equal(2, pour.OutlineLevel);
            // PT4H0M0S with DurationFormat 5 stays as 4 hours.
            Assert.Equal(4, pour.Duration);
            Assert.Equal(DurationUnits.Hours, pour.DurationUnits);
            Assert.Equal(ConstraintType.StartNoEarlierThan, pour.ConstraintType);
            Assert.Equal(new DateTime(2024, 5, 10, 17, 0, 0), pour.Deadline);
            var link = pour.Predecessors.Single();
            // PredecessorUID 10 is turned into Plan's model ID rather than kept as the UID.
            Assert.Equal(plan.ID, link.PredecessorTaskID);
            Assert.Equal(PredecessorType.StartToStart, link.PredecessorType);
            // LinkLag is in tenths of a minute: 4800 is 480 minutes, one 8-hour day, so Lag is 1.
            Assert.Equal(1, link.Lag);
            // The resource's name arrives through the assignment, not through any field on the
            // task.
            Assert.Equal("Crew", pour.ResourceNames);
            Assert.Equal("Crew", project.Resources.Single().Name);
        }

        [Fact]
        public void ExportedProjectImportsBackUnchanged()
        {
            var project = new Project { StartDate = new DateTime(2024, 1, 8) };
            project.Resources.Add(new Resource { ID = 1, Name = "Bob" });
            var a = new Task { Name = "A", Start = new DateTime(2024, 1, 8), Duration = 3, ResourceNames = "Bob", Notes = "n" };
            // Weeks and MustFinishOn check that values other than the defaults survive the round
            // trip.
            var b = new Task { Name = "B", Start = new DateTime(2024, 1, 11), Duration = 1, DurationUnits = DurationUnits.Weeks, ConstraintType = ConstraintType.MustFinishOn, ConstraintDate = new DateTime(2024, 1, 18) };
            project.Tasks.Add(a);
            project.Tasks.Add(b);
            b.Predecessors.Add(new Predecessor(a.ID, PredecessorType.FinishToFinish, 2));

            var stream = new MemoryStream();
            MsProjectXml.Export(project, stream);
            // Export leaves the stream's position past what it wrote, so the stream is rewound
            // before Import reads it.
            stream.Position = 0;
            var back = new Project();
            MsProjectXml.Import(back, stream, true);

            Assert.Equal(new[] { "A", "B" }, back.Tasks.Select(t => t.Name).ToArray());
            Assert.Equal(3, back.Tasks[0].Duration);
            Assert.Equal("Bob", back.Tasks[0].ResourceNames);
            Assert.Equal("n", back.Tasks[0].Notes);
            Assert.Equal(1, back.Tasks[1].Duration);
            Assert.Equal(DurationUnits.Weeks, back.Tasks[1].DurationUnits);
            Assert.Equal(ConstraintType.MustFinishOn, back.Tasks[1].ConstraintType);
            var link = back.Tasks[1].Predecessors.Single();
            Assert.Equal(PredecessorType.FinishToFinish, link.PredecessorType);
            Assert.Equal(2, link.Lag);
        }

        [Fact]
        public void ImportRejectsAFileThatIsNotMsProjectXml()
        {
            // Well-formed XML with another root element still fails, so Import checks more than
            // XML syntax.
            Assert.Throws<FormatException>(() => MsProjectXml.Import(new Project(), new MemoryStream(Encoding.UTF8.GetBytes("<C1GanttView/>")), true));
        }
    }
}
