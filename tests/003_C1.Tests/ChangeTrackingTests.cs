/*
 * Binds an appointment collection to a data table and checks that its change tracker starts,
 * records updates, inserts and deletions against the mirrored rows, flags entries made inside a
 * batch as deferred, and stops and empties when the data source is cleared. A single test walks
 * the whole sequence, so each step depends on the tracker and row state left by the steps before
 * it.
 */
using System;
using System.Data;
using C1.Schedule;
using Xunit;

namespace C1.Schedule.Tests
{
    public class ChangeTrackingTests
    {
        [Fact]
        public void BoundCollectionRecordsChangesAgainstMirroredRows()
        {
            var storage = new C1ScheduleStorage();
            var appointments = storage.AppointmentStorage.Appointments;
            var existing = appointments.Add(new DateTime(2024, 5, 2, 9, 0, 0), TimeSpan.FromHours(1), "Existing");
            // Before any data source is set the tracker is stopped, even though the collection
            // already holds an item.
            Assert.Equal(ChangeTracker.TrackingMode.Stopped, appointments.Changes.Mode);

            // Assigning a table starts tracking and mirrors the existing item as row 0, without
            // counting that as a change.
            storage.AppointmentStorage.DataSource = new DataTable();
            var changes = appointments.Changes;
            var rows = appointments.Rows;
            Assert.Equal(ChangeTracker.TrackingMode.Started, changes.Mode);
            Assert.Equal(0, changes.ChangeCount);
            Assert.Same(existing, rows.GetRowAt(0).CollectionItem);

            existing.Subject = "Renamed";
            var update = changes.FindByObject(existing);
            Assert.Equal(ChangeTracker.ChangeKind.Update, update.Action);
            Assert.Same(rows.GetRowAt(0), update.Row);

            var added = appointments.Add(new DateTime(2024, 5, 3, 9, 0, 0), TimeSpan.FromHours(1), "Added");
            var insert = changes.FindByObject(added);
            Assert.Equal(ChangeTracker.ChangeKind.Insert, insert.Action);
            Assert.Same(added, insert.Row.CollectionItem);
            // The new item takes the next row, index 1, after the existing item at 0.
            Assert.Equal(1, insert.Row.Index);
            // A later change keeps the pending insert.
            added.Subject = "Added twice";
            // Two entries remain: the update for the existing item and one insert for the added
            // item, because the second edit adds no third entry.
            Assert.Equal(2, changes.ChangeCount);

            // Removing an item inserted since binding leaves no entry; removing a bound one
            // turns its entry into a deletion that keeps a copy of the removed row.
            appointments.Remove(added);
            Assert.Null(changes.FindByObject(added));
            appointments.Remove(existing);
            var delete = changes.GetChange(0);
            Assert.Equal(1, changes.ChangeCount);
            Assert.Equal(ChangeTracker.ChangeKind.Delete, delete.Action);
            // The deleted entry's row has index -1 because it no longer sits in the table, yet it
            // still points at the removed item.
            Assert.Equal(-1, delete.Row.Index);
            Assert.Same(existing, delete.Row.CollectionItem);
            Assert.False(rows.IsValidIndex(0));

            changes.BeginBatch();
            var batched = appointments.Add(new DateTime(2024, 5, 4, 9, 0, 0), TimeSpan.FromHours(1));
            // Items added between BeginBatch and EndBatch carry IsDeferred on their entry.
            Assert.True(changes.FindByObject(batched).IsDeferred);
            Assert.True(changes.EndBatch());

            // Clearing the data source stops tracking and drops every pending entry, the delete
            // and the batched insert alike.
            storage.AppointmentStorage.DataSource = null;
            Assert.Equal(ChangeTracker.TrackingMode.Stopped, changes.Mode);
            Assert.Equal(0, changes.ChangeCount);
        }
    }
}
