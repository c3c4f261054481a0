/*
 * Tests UndoHistory with edits built by TaskEdit.Record. Record is given the tasks to capture, or
 * the project's whole task list, plus an action that changes them. By the time Push returns, the
 * action has taken effect. Undo returns the captured tasks to their earlier state, and Redo
 * applies the change again. Both return false when there is nothing to step over. Pushing a new
 * edit drops any edit waiting to be redone. The tests check that fields, predecessor links,
 * successor moves made by scheduling, and the order and membership of the list are all covered.
 */
using System;
using System.Linq;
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
            // PercentComplete was never set before the edit, so undo returns it to its default of
            // 0.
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
            // With an empty history, both calls return false and make no change.
            Assert.False(history.Undo());
            Assert.False(history.Redo());

            history.Push(TaskEdit.Record(new BaseTask[] { task }, () => task.Name = "first"));
            // After this undo, the "first" edit waits to be redone.
            history.Undo();
            history.Push(TaskEdit.Record(new BaseTask[] { task }, () => task.Name = "second"));

            Assert.False(history.Redo());
            Assert.True(history.Undo());
            // Undo reverts only "second", back to "T", because "first" was already undone before
            // "second" was pushed.
            Assert.Equal("T", task.Name);
        }

        [Fact]
        public void AutomaticSuccessorsFollowAMovedTaskInTheSameEdit()
        {
            var project = new Project();
            var design = new Task { Name = "Design", Start = new DateTime(2024, 1, 2), Duration = 7 };
            var build = new Task { Name = "Build", Start = new DateTime(2024, 1, 9), Duration = 3 };
            var test = new Task { Name = "Test", Start = new DateTime(2024, 1, 12), Duration = 2 };
            foreach (var t in new[] { design, build, test })
                project.Tasks.Add(t);
            build.Predecessors.Add(new Predecessor(design.ID, C1.WPF.GanttView.PredecessorType.FinishToStart, 0));
            test.Predecessors.Add(new Predecessor(build.ID, C1.WPF.GanttView.PredecessorType.FinishToStart, 0));
            var history = new UndoHistory();

            // Only design is captured. The zero-lag FinishToStart links still move build to
            // January 18 + 7 = January 25 and test to January 25 + 3 = January 28, counting
            // calendar days with the weekend included. Undo puts both successors back as well.
            history.Push(TaskEdit.Record(new BaseTask[] { design }, () => design.Start = new DateTime(2024, 1, 18)));
            Assert.Equal(new DateTime(2024, 1, 25), build.Start);
            Assert.Equal(new DateTime(2024, 1, 28), test.Start);

            Assert.True(history.Undo());
            Assert.Equal(new DateTime(2024, 1, 9), build.Start);
            Assert.Equal(new DateTime(2024, 1, 12), test.Start);
        }

        [Fact]
        public void UndoAndRedoBringBackTheTasksAddedDeletedMovedIndentedOrSwitchedInactive()
        {
            var project = new Project();
            var a = new Task { Name = "a" };
            var b = new Task { Name = "b" };
            var c = new Task { Name = "c" };
            foreach (var t in new[] { a, b, c })
                project.Tasks.Add(t);
            b.Predecessors.Add(new Predecessor(a.ID, C1.WPF.GanttView.PredecessorType.FinishToStart, 0));
            var history = new UndoHistory();

            // What DeleteTask, MoveTaskUp, AddTask, IndentTask and InactiveTask do to the list.
            history.Push(TaskEdit.Record(project.Tasks, () =>
            {
                b.Predecessors.Clear();
                project.Tasks.Remove(a);
                project.Tasks.Move(1, 0);
                project.Tasks.Add(new Task { Name = "new" });
                b.OutlineLevel++;
                c.Inactive = true;
            }));

            Assert.True(history.Undo());
            // Undo re-inserts a at its old place, removes the added task and restores the a, b, c
            // order.
            Assert.Equal(new[] { a, b, c }, project.Tasks);
            Assert.Single(b.Predecessors);
            Assert.Equal(1, b.OutlineLevel);
            Assert.False(c.Inactive);

            Assert.True(history.Redo());
            Assert.Equal("c b new", string.Join(" ", project.Tasks.Select(t => t.Name)));
            Assert.Empty(b.Predecessors);
            Assert.Equal(2, b.OutlineLevel);
            Assert.True(c.Inactive);
        }
    }
}
