/*
 * Connects a view's row collection to a RowCollectionView that handles sorting, grouping,
 * currency, adding and removing for binding. The collection creates the view lazily and rebuilds
 * it once after a Changed event if empty properties were seen. AddNew calls the collection's
 * CreateRow and captures the row that then arrives as an Add source change. Commit and cancel end
 * the edit on that row or delete it. EnhancedObjectAttribute carries the name and type arrays that
 * the enhancement helper turns into descriptors.
 */
namespace C1.LiveLinq.LiveViews {

	using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

	public class ViewRowCollection<T> : ViewRowCollection {

		internal readonly ViewFrontEnd<T> FrontEnd;
		private RowCollectionView<T> _collectionView;

		private ViewImpl<T> RootOp { get { return FrontEnd.RootOp; } }

		/// <summary>
		/// FrontEnd must be assigned before Construct, because creating the collection view reads
		/// rows.FrontEnd for its source.
		/// </summary>
		internal ViewRowCollection(ViewFrontEnd<T> frontEnd) : base(frontEnd.RootOp) {
			this.FrontEnd = frontEnd;
			((INotifyCollectionChanged)this.SortDescriptions).CollectionChanged += (s, e) => { hasPendingOrder = true; };
			this.Construct();
		}

		public override Indexing.IndexCollection<ViewRow> Indexes {
			get { return this.FrontEnd.RowIndexes; }
		}

		private RowCollectionView<T> CollectionView {
			get { return _collectionView ?? (_collectionView = CreateCollectionView()); }
		}

		private void Construct() {
			this.CollectionView.Changed += (s, e) => {
				// The flag is cleared before Rebuild, so a Changed raised during the rebuild does
				// not start another one.
				if (emptyPropertiesSeen) {
					emptyPropertiesSeen = false;
					Rebuild();
				}
			};
		}

		internal virtual RowCollectionView<T> CreateCollectionView() {
			return new RowCollectionView<T>(this);
		}

		internal override Utils.DataBinding.C1CollectionView<ViewRow> _rows {
			get { return CollectionView; }
		}

		internal override void Rebuild() {
			CollectionView.Rebuild(false);
		}

	}

	public class ViewRowAddingEventArgs : EventArgs {

		private ViewRow _row;

		public ViewRow Row {
			get { return _row; }
			private set { _row = value; }
		}

		internal ViewRowAddingEventArgs(ViewRow row) {
			Argument.NotNull(row, "row");
			this.Row = row;
		}

	}

	internal class RowCollectionView<T> : C1.LiveLinq.Utils.DataBinding.C1CollectionView<ViewRow> {

		private ViewRowCollection<T> _rows;
		private bool _isAddingNew;
		private bool _addedListener;

		internal override Type ItemType {
			get { return typeof(T); }
		}
		protected override bool ShouldProcessSourceChanges {
			// While a refresh is deferred, source changes are not processed.
			get { return !IsRefreshDeferred; }
		}

		public RowCollectionView(ViewRowCollection<T> rows) : base(rows.FrontEnd.UntypedObservableRootOp, rows) {
			_rows = rows;
			if (_rows.Impl.Wrapper.MoveToFirstOnReset)
				this.MoveCurrentToFirst();
		}

		internal override SourceChangeEventArgs<ViewRow> CreateModificationEventArgs(ViewRow item, int ordinal, SourceChangeEventArgs<ViewRow> sourceArgs) {
			if (sourceArgs == null)
				return base.CreateModificationEventArgs(item, ordinal, sourceArgs);
			// A non-null sourceArgs must be a RowChangeEventArgs, or the cast throws. Its Row is
			// carried into the new Modify args along with the new item and ordinal.
			var orig = (ChangeRecord<T>.RowChangeEventArgs<ViewRow>)sourceArgs;
			return new ChangeRecord<T>.RowChangeEventArgs<ViewRow>(item, SourceChangeType.Modify, ordinal, orig.Row);
		}

		internal override void OnSourceChanged(object sender, SourceChangeEventArgs<ViewRow> e) {
			// During AddNewCore, the first Add is taken as the pending new row and appended to
			// _items directly, bypassing base handling. Any later Adds go through base. Removing
			// the pending row clears it.
			if (e.ChangeType == SourceChangeType.Add && _isAddingNew && this.CurrentAddItem == null) {
				// Used for CreateRow
				this.CurrentAddItem = e.Item;
				_items.Add(e.Item);
			} else {
				if (e.ChangeType == SourceChangeType.Remove && this.CurrentAddItem == e.Item)
					this.CurrentAddItem = null;
				base.OnSourceChanged(sender, e);
			}
		}

		protected override object GetPropertyValue(object item, string propertyName) {
			// Values are read through the row's own descriptors after Maintain runs. An unknown
			// property name gives null; items that are not ViewRows fall back to base.
			_rows.Maintain();
			var row = item as ViewRow;
			if (row != null) {
				var pi = row.Descriptors[propertyName];
				if (pi == null) return null;
				return row[pi];
			}
			return base.GetPropertyValue(item, propertyName);
		}

		public Func<SortDescription, IComparer<ViewRow>> ComparerFactory { get; set; }

		protected override IComparer<ViewRow> CreateComparer(SortDescription sortDescription) {
			// If the factory is null or returns null, base creates the comparer.
			if (ComparerFactory != null) {
				var comparer = ComparerFactory(sortDescription);
				if (comparer != null) return comparer;
			}
			return base.CreateComparer(sortDescription);
		}

		// ICollectionView

		public override bool CanAddNew {
			get { return _rows.AllowNew; }
		}
		public override object AddNew() {
			return (ViewRow)base.AddNew();
		}
		protected override void AddNewCore() {
			// The flag is reset in finally, so a throwing CreateRow does not leave later Adds
			// being captured as new rows.
			_isAddingNew = true;
			try {
				CurrentAddItem = null;
				_rows.CreateRow();
			} finally {
				_isAddingNew = false;
			}
		}
		public override void CancelNew() {
			var row = (ViewRow)CurrentAddItem;
			// A detached row is not deleted. CurrentAddItem is cleared in every case.
			if (row != null && row.ViewRowState != ViewRowState.Detached)
				row.Delete();
			CurrentAddItem = null;
		}
		public override void CommitNew() {
			var row = (ViewRow)CurrentAddItem;
			if (row != null)
				row.EndEdit();
			CurrentAddItem = null;
		}

		public override bool CanRemove { get { return _rows.AllowRemove; } }
		public override void RemoveAt(int index) {
			this.VerifyRefreshNotDeferred();
			_items[index].Delete();
		}

		protected override CollectionCurrencyManager<ViewRow> CreateCurrencyManager() {
			return new ViewRowCurrencyManager(_items);
		}

		private class ViewRowCurrencyManager : CollectionCurrencyManager<ViewRow> {

			public ViewRowCurrencyManager(IList<ViewRow> list) : base(list) { }

			public override bool MoveCurrentTo(object item) {
				var row = item as ViewRow;
				// A null or non-row item moves to position -1. Otherwise the exact instance is
				// tried first, then the first row whose ValueInternal equals the given row's.
				if (row == null) return MoveCurrentPositionTo(-1); // Null item -> before-first position
				// Check for exact instance, but fall back to a value comparison
				int ind = _list.IndexOf(row);
				if (ind < 0)
					ind = Sequence.IndexOf(_list, r => object.Equals(r.ValueInternal, row.ValueInternal));
				return MoveCurrentPositionTo(ind);
			}

		}

		public override ReadOnlyObservableCollection<object> Groups {
			get {
				// The first read of Groups registers a listener on Impl; _addedListener keeps it
				// to one registration.
				if (!_addedListener) {
					_rows.Impl.Listeners.Add("ICollectionView.Groups");
					_addedListener = true;
				}
				return base.Groups;
			}
		}

		public override void Clear() {
			this.VerifyRefreshNotDeferred();
			// Clearing is refused while a new row or an edit is pending; otherwise the underlying
			// Impl is cleared.
			if (this.IsAddingNew || this.IsEditingItem)
				throw new InvalidOperationException();
			_rows.Impl.Clear();
		}

	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	[CLSCompliant(false)]
	public class EnhancedObjectAttribute : Attribute {
		/// <summary>
		/// Read in parallel with PropertyTypes by index, so PropertyTypes needs an entry for every
		/// name.
		/// </summary>
		public string[] PropertyNames { get; private set; }
		public Type[] PropertyTypes { get; private set; }
		public EnhancedObjectAttribute(string[] propertyNames, Type[] propertyTypes) {
			this.PropertyNames = propertyNames;
			this.PropertyTypes = propertyTypes;
		}
	}

}
