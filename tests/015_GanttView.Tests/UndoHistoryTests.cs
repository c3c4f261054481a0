using System;
using C1.GanttView;
using Xunit;

namespace GanttView.Tests
{
    /// <summary>
    /// Undo and redo of task edits: every command of the view records its edit as a TaskEdit in
    /// the view's UndoHistory, which the toolbar's Undo and Redo step through.
    /// </summary>
    public class UndoHistoryTests
    {
        [Fact]
        public void UndoRestoresAndRedoReappliesTheEditedTasks()
        {
            var project = new Project();
            var task = new Task { Name = "Move me", Start = new DateTime(2024, 2, 5), Duration = 2 };
            var other = new Task { Name = "Link", Start = new DateTime(2024, 2, 1), Duration = 1 };
            project.Tasks.Add(task);
            project.Tasks.Add(other);
            var history = new UndoHistory();

            history.Push(TaskEdit.Record(new BaseTask[] { task }, () =>
            {
                task.Start = new DateTime(2024, 2, 12);
                task.PercentComplete = 0.25;
                task.Predecessors.Add(new Predecessor(other.ID, C1.WPF.GanttView.PredecessorType.FinishToStart, 0));
            }));

            Assert.True(history.Undo());
            Assert.Equal(new DateTime(2024, 2, 5), task.Start);
            Assert.Equal(new DateTime(2024, 2, 7), task.Finish);
            Assert.Equal(0, task.PercentComplete);
            Assert.Empty(task.Predecessors);

            Assert.True(history.Redo());
            Assert.Equal(new DateTime(2024, 2, 12), task.Start);
            Assert.Equal(0.25, task.PercentComplete);
            Assert.Single(task.Predecessors);
        }

        [Fact]
        public void ANewEditClearsRedoAndEmptyHistoriesDoNothing()
        {
            var task = new Task { Name = "T", Start = new DateTime(2024, 2, 5), Duration = 1 };
            var history = new UndoHistory();
            Assert.False(history.Undo());
            Assert.False(history.Redo());

            history.Push(TaskEdit.Record(new BaseTask[] { task }, () => task.Name = "first"));
            history.Undo();
            history.Push(TaskEdit.Record(new BaseTask[] { task }, () => task.Name = "second"));

            Assert.False(history.Redo());
            Assert.True(history.Undo());
            Assert.Equal("T", task.Name);
        }
    }
}
