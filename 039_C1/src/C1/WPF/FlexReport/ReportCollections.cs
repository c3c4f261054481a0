using System;

using C1.WPF.Document;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Represents a named collection in the <see cref="C1FlexReport"/>.
    /// </summary>
    /// <typeparam name="TItem">Type of the item in a collection.</typeparam>
    public abstract class ReportNamedCollection<TItem> : NamedCollection<TItem>
        where TItem : INamedObject, IOwnedObject, ICloneableObject
    {
        /// <summary>
        /// The level of <see cref="ReportNamedCollection{TItem}"/> that is updating its items.
        /// </summary>
        private int updateLevel;

        /// <summary>
        /// Gets the host <see cref="C1FlexReport"/>.
        /// </summary>
        /// <returns>Returns the host <see cref="C1FlexReport"/> that owns the collection.</returns>
        public abstract C1FlexReport Report { get; }

        /// <summary>
        /// Batches may nest; changes are reported only once the count is back to zero.
        /// </summary>
        internal void BeginBatch()
        {
            this.updateLevel++;
        }

        internal void EndBatch()
        {
            this.updateLevel--;
        }

        /// <summary>
        /// No change notice is sent during a batch or when the collection has no report.
        /// </summary>
        internal void NotifyChanged()
        {
            if (this.IsSuspended)
            {
                return;
            }

            var rep = this.Report;
            if (rep != null)
            {
                rep.OnReportDefinitionChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this collection is updating its items.
        /// </summary>
        internal bool IsSuspended
        {
            get
            {
                return this.updateLevel != 0;
            }
        }

        /// <summary>
        /// Removes all values from the list. 
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            this.NotifyChanged();
        }

        /// <summary>
        /// Inserts a value into the list.
        /// </summary>
        /// <param name="index">Index at which the value should be inserted.</param>
        /// <param name="item">The value to be inserted into the list.</param>
        protected override void InsertItem(int index, TItem item)
        {
            base.InsertItem(index, item);
            this.NotifyChanged();
        }

        /// <summary>
        /// Removes a value at the specified index.
        /// </summary>
        /// <param name="index">Index of the value to be removed.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.NotifyChanged();
        }

        /// <summary>
        /// Sets a value at the specified index.
        /// </summary>
        /// <param name="index">Index at which the value should be set.</param>
        /// <param name="item">Value to be set into the list.</param>
        protected override void SetItem(int index, TItem item)
        {
            base.SetItem(index, item);
            this.NotifyChanged();
        }

        /// <summary>
        /// Copies the source collection.
        /// </summary>
        /// <param name="source">Source collection to copy from.</param>
        public override void AssignFrom(OwnedCollection<TItem> source)
        {
            // The copy is one batch, but EndBatch sends no notice, so the caller must report the
            // change; an exception in the copy leaves the count raised.
            this.BeginBatch();
            base.AssignFrom(source);
            this.EndBatch();
        }
    }

    /// <summary>
    /// Represents a collection in the <see cref="C1FlexReport"/>.
    /// </summary>
    /// <typeparam name="TItem">Type of the item in a collection.</typeparam>
    public abstract class ReportOwnedCollection<TItem> : OwnedCollection<TItem>
        where TItem : IOwnedObject, ICloneableObject
    {
        /// <summary>
        /// The level of <see cref="ReportOwnedCollection{TItem}"/> that is updating its items.
        /// </summary>
        private int updateLevel;

        /// <summary>
        /// Gets the host <see cref="C1FlexReport"/>.
        /// </summary>
        /// <returns>Returns the host <see cref="C1FlexReport"/> that owns the collection.</returns>
        public abstract C1FlexReport Report { get; }
        
        /// <summary>
        /// Same counting rules as the named collection above.
        /// </summary>
        internal void BeginBatch()
        {
            this.updateLevel++;
        }

        internal void EndBatch()
        {
            this.updateLevel--;
        }

        internal void NotifyChanged()
        {
            if (this.IsSuspended)
            {
                return;
            }

            var rep = this.Report;
            if (rep != null)
            {
                rep.OnReportDefinitionChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this collection is updating its items.
        /// </summary>
        internal bool IsSuspended
        {
            get
            {
                return this.updateLevel != 0;
            }
        }

        /// <summary>
        /// Removes all values from the list. 
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();
            this.NotifyChanged();
        }

        /// <summary>
        /// Inserts a value into the list.
        /// </summary>
        /// <param name="index">Index at which the value should be inserted.</param>
        /// <param name="item">The value to be inserted into the list.</param>
        protected override void InsertItem(int index, TItem item)
        {
            base.InsertItem(index, item);
            this.NotifyChanged();
        }

        /// <summary>
        /// Removes a value at the specified index.
        /// </summary>
        /// <param name="index">Index of the value to be removed.</param>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.NotifyChanged();
        }

        /// <summary>
        /// Sets a value at the specified index.
        /// </summary>
        /// <param name="index">Index at which the value should be set.</param>
        /// <param name="item">Value to be set into the list.</param>
        protected override void SetItem(int index, TItem item)
        {
            base.SetItem(index, item);
            this.NotifyChanged();
        }

        /// <summary>
        /// Copies the source collection.
        /// </summary>
        /// <param name="source">Source collection to copy from.</param>
        public override void AssignFrom(OwnedCollection<TItem> source)
        {
            // Same as the named collection: no notice at the end, and an exception leaves the
            // count raised.
            this.BeginBatch();
            base.AssignFrom(source);
            this.EndBatch();
        }
    }
}
