/*
 * Wraps a typed view root operator and exposes its contents through several adapters: typed rows,
 * raw item values, and untyped ViewRow objects. It also offers a positional materialized list, a
 * row collection and index collections. The constructor builds the typed row source and the
 * materialized list at once. The value source, the untyped row source, the row collection and both
 * index collections are built on first access and then reused. Index collections pass their
 * listener count changes on to the root operator's listeners.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Indexing;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// View front-end, view has a view front-end for each different type T it is binding to.
	/// view front-ends are views of other classes to expose a different type T from view...
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class ViewFrontEnd<T>
	{
		/// <summary> root operator </summary>
		internal ViewImpl<T> RootOp { get; private set; }
		/// <summary> view front-end for rows of view </summary>
		internal IObservableSource<Row<T>> ObservableRootOp { get; private set; }

		/// <summary> positional indexes </summary>
		internal MaterializedList<Row<T>, Row<T>> MaterializedRows { get; private set; }

		private IObservableSource<T> _observableItems;
		internal IObservableSource<T> ObservableItems
		{
			get
			{
				if (_observableItems == null)
					_observableItems = new ValueSource<T>(RootOp, true);
				return _observableItems;
			}
		}

		private IObservableSource<ViewRow> _untypedObservableRootOp;
		internal IObservableSource<ViewRow> UntypedObservableRootOp
		{
			get
			{
				if (_untypedObservableRootOp == null)
					_untypedObservableRootOp = new ViewRowSource<T>(RootOp, true);
				return _untypedObservableRootOp;
			}
		}

		public ViewFrontEnd(ViewImpl<T> rootOp)
		{
			RootOp = rootOp;
			ObservableRootOp = new TypedRowSource<T>(RootOp, true);
			// The default materialized list follows the order the root operator prescribes for new
			// operators.
			MaterializedRows = CreateMaterializedList(ViewOrderMode.FromViewOrder(RootOp.OrderForNewOperators));
		}

		internal MaterializedList<Row<T>, Row<T>> CreateMaterializedList(ViewOrderMode order)
		{
			// The root operator must be initialized before the list subscribes to ObservableRootOp
			// and Initialize fills it.
			RootOp.EnsureInitialized();

			var result = new MaterializedList<Row<T>, Row<T>>
				(ObservableRootOp, 
				IdentitySelector<Row<T>>.Identity, 
				IdentitySelector<Row<T>>.Identity, 
				order,
				true);
			result.IsSynchronized = false;

			result.Initialize();

			return result;
		}

		internal View<T> ItemWrapper { get { return RootOp.Wrapper; } }

		private ViewRowCollection<T> _rowCollection;
		internal ViewRowCollection<T> RowCollection
		{
			get
			{
				if (_rowCollection == null)
				{
					// The event fires only on the access that creates the collection;
					// IsRowCollectionInitialized and RowCollectionIsInitialized both report
					// whether that has happened.
					_rowCollection = RootOp.Wrapper.CreateRowCollection();
					OnRowCollectionInitialized(EventArgs.Empty);
				}

				return _rowCollection;
			}
		}

		internal bool IsRowCollectionInitialized { get { return _rowCollection != null; } }

		internal event EventHandler RowCollectionInitialized;
		protected virtual void OnRowCollectionInitialized(EventArgs e)
		{
			var handler = RowCollectionInitialized;
			if (handler != null)
				handler(this, e);
		}

		internal bool RowCollectionIsInitialized { get { return _rowCollection != null; } }

		private void WireIndexCollection<TIndexed>(IndexCollection<TIndexed> indexCollection)
		{
			// An Add element raises the root operator's listener count for the delegate, and any
			// other element lowers it, so listener changes in the index collection are mirrored on
			// the view.
			indexCollection.ExternalListenerCountChanged += (s, e) =>
				{
					if (e.Element == IndexEvent.Add)
						RootOp.Listeners.IncreaseListenerCount(e.DelegateToIncrease);
					else
						RootOp.Listeners.DecreaseListenerCount(e.DelegateToIncrease);
				};
		}

		internal IndexCollection<ViewRow> RowIndexes
		{
			get
			{
				if (_rowIndexes == null)
				{
					// Row indexes are built over the untyped ViewRow source and item indexes over
					// the value source; each is wired exactly once, when it is created.
					_rowIndexes = new IndexCollection<ViewRow>(UntypedObservableRootOp);
					WireIndexCollection(_rowIndexes);
				}
				return _rowIndexes;
			}
		}

		internal IndexCollection<T> ItemIndexes
		{
			get
			{
				if (_itemIndexes == null)
				{
					_itemIndexes = new IndexCollection<T>(ObservableItems);
					WireIndexCollection(_itemIndexes);
				}
				return _itemIndexes;
			}
		}

		private IndexCollection<ViewRow> _rowIndexes;
		private IndexCollection<T> _itemIndexes;
	}
}
