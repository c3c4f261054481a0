/*
 * The generic core of a live view over rows of T. It lazily creates its query, front end and
 * wrapper, and it keeps its rows current either by rebuilding them or by replaying source logs.
 * Maintain, Rebuild and enumeration all go through EnsureInitialized. On first use that runs
 * Initialize: argument views are built, the item tracker is set up, change notifications are
 * requested, the Log is created and the arguments start listening. It can then build the rows
 * through InternalRebuildOperator. Changes enter through the OnChanged overloads, which repair the
 * record, detach rows or call the add-new handler, log the change, send it and feed the item
 * tracker.
 */
using C1.LiveLinq.Listeners;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Metadata;
using C1.LiveLinq.Optimization;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.Threading;

namespace C1.LiveLinq.LiveViews
{
	[DebuggerTypeProxy(typeof(CollectionDebugView))]
	internal abstract partial class ViewImpl<T> : ViewImpl, IValidatable, IOperatorNode, IQueryNode, IList<Row<T>>
	{
		private ViewFrontEnd<T> _frontEnd;
		/// <summary>
		/// Cached result of CreateQuery, filled by the first AsQuery call and reused afterwards.
		/// </summary>
		private IEnumerable<T> _query;

		/// <summary>
		/// True while EnsureInitialized runs, so nested EnsureInitialized and Maintain calls return
		/// false instead of re-entering initialization.
		/// </summary>
		private bool _building;
		/// <summary>
		/// Exists only when a Transformation exists (it is set in Initialize); every change passed
		/// to OnChanged is forwarded to it.
		/// </summary>
		private ItemChangeTracker<T> _itemListener;

		public ChangeEventSource<ChangeRecord<T>> ChangeEvents;
		/// <summary>
		/// Set while ToString renders, so a nested ToString on the same view returns a short
		/// placeholder.
		/// </summary>
		private bool _inToString;

		#region Construction
		protected abstract IEnumerable<T> CreateQuery();
		internal abstract ViewImpl<T> Clone(bool isUpdateTarget);
		internal abstract bool MaintainFromLogs();

		public virtual ViewBase<T> Transformation
		{
			get { return null; }
		}

		protected abstract void RebuildCore();
		protected abstract IEnumerator<Row<T>> GetEnumeratorCore();
		#endregion

		public override bool ItemsAreEnhanced
		{
			// Items count as enhanced only when there is a transformation and that transformation
			// reports a row type.
			get { return Transformation != null 
							&& Transformation.GetRowType() != null; }
		}

		public override IPropertyProvider ResultInfo
		{
			// A view that produces new rows describes them through its own Transformation;
			// otherwise the description comes from the first argument view, or is null when there
			// is none.
			get { return ProducesNewRows 
						? Transformation
						: ArgView1 == null 
							? null
							: ArgView1.View.ResultInfo; }
		}

		internal override bool ProducesNewRows
		{
			get { return Transformation != null; }
		}

		internal override bool OpTreeReshapesItems
		{
			get { return Transformation != null || base.OpTreeReshapesItems; }
		}

		internal sealed override bool HasRowsOf(ViewImpl view)
		{
			// A view of a different item type never shares rows; same-typed views get the identity
			// check and then HasRowsOfCore.
			var typedView = view as ViewImpl<T>;
			if (typedView == null)
				return false;
			return HasRowsOf(typedView);
		}

		internal bool HasRowsOf(ViewImpl<T> view)
		{
			if (view == this)
				return true;
			return HasRowsOfCore(view);
		}

		protected virtual bool HasRowsOfCore(ViewImpl<T> view)
		{
			return false;
		}

		#region FrontEnd and Wrapper
		internal ViewFrontEnd<T> FrontEnd
		{
			get
			{
				if (_frontEnd == null)
					_frontEnd = CreateFrontEnd();
				return _frontEnd;
			}
		}

		protected virtual ViewFrontEnd<T> CreateFrontEnd()
		{
			return new ViewFrontEnd<T>(this);
		}

		internal sealed override View CreateWrapperUntyped()
		{
			return CreateWrapper();
		}

		internal virtual View<T> CreateWrapper()
		{
			return new View<T>(this);
		}

		internal View<T> Wrapper
		{
			get { return (View<T>)base.Wrapper;  }
		}
		#endregion FrontEnd and Wrapper

		#region Properties about the result
		public override Type ItemType
		{
			get { return typeof(T); }
		}

		protected override PropertyDescriptorCollection CreateItemPropertyCollection()
		{
			// Without a transformation, the item properties are those of T itself; with one, they
			// are the transformation's defaults.
			if (Transformation == null)
				return TypeInfo.GetProperties<T>();
			return Transformation.GetDefaultProperties();
		}

		protected override TypedDescriptorCollection CreateRowPropertyCollection()
		{
			return CreatePropertyCollection(ItemProperties);
		}

		protected TypedDescriptorCollection CreatePropertyCollection(PropertyDescriptorCollection itemProperties)
		{
			// An empty property set gives the shared empty collection; otherwise one binding is
			// built per property, registered through InitUpdaterProperties, and used to derive the
			// row properties.
			if (itemProperties.Count == 0)
				return TypedDescriptorCollection.Empty;

			var itemRequirements = ItemProperties.Cast<PropertyDescriptor>()
				.Select(p => new PropertyBinding(PropertyPath.FromDescriptor(p))).ToArray();
			InitUpdaterProperties(itemRequirements);

			return itemProperties.CreateRowProperties(itemRequirements);
		}

		/// <summary>
		/// Finds the argument view that a nested collection property of the result comes from,
		/// together with the matching path in that view, and asks that view for the properties.
		/// </summary>
		protected override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath itemProperty)
		{
			if (itemProperty == null || Transformation == null)
				return base.GetPropertiesOfNestedCollectionCore(itemProperty);

			// Maps an argument ordinal to its view: 0 gives ArgView1, 1 gives ArgView2 and any
			// other value gives null.
			Func<int, IViewArgument> ArgFromOrdinal = argOrd => argOrd == 0 ? ArgView1 : argOrd == 1 ? ArgView2 : null;

			if (Transformation.IsJoined)
			{
				// For a join, the join key names the source argument, and its remainder path is
				// prefixed to the requested property.
				var ownArgView = ArgFromOrdinal(Transformation.JoinKeyValue.SourceOrdinal);
				if (ownArgView != null)
					return ownArgView.View.GetPropertiesOfNestedCollections(Transformation.JoinKeyValue.Remainder.AppendPath(itemProperty));
			}
			else
			{
				var itemDef = (ExpressionNode)Transformation.GetInfo(itemProperty);
				// A node without a definition, or with SortOrder -1, names no argument and falls
				// through to the base lookup.
				if (itemDef != null && itemDef.SortOrder != -1)
				{
					if (itemDef.Path != null || itemDef.Matches())
					{
						var origProp = itemDef.Path ?? PropertyPath.Empty;
						// if coming through a view, ignore the Rows property
						if (origProp.Length > 0 && typeof(View).IsAssignableFrom(origProp.LastSegment.ComponentType) &&
							origProp.LastSegment.Name == "Rows")
							origProp = origProp.Parent();

						var ownArgView = ArgFromOrdinal(itemDef.SortOrder);

						// Extra segments beyond the key path are carried over to the source path;
						// for example, itemProperty A.B.C with KeyPath A appends B.C to the source
						// path.
						if (itemProperty.Length > itemDef.KeyPath.Length)
						{
							PropertyPath additionalProp = itemProperty.SkipSegments(itemDef.KeyPath.Length);
							origProp = origProp.AppendPath(additionalProp);
						}
						// An empty source path means the property is the argument parameter
						// itself, so that argument's own nested collection properties are
						// returned.
						if (origProp.Length > 0)
							return ownArgView.View.GetPropertiesOfNestedCollections(origProp);
						else
							return GetPropertiesOfParameterNestedCollection(itemDef.SortOrder);

					}
				}
			}

			return base.GetPropertiesOfNestedCollectionCore(itemProperty);
		}

		protected virtual IEnumerable<PropertyDescriptor> GetPropertiesOfParameterNestedCollection(int paramOrdinal)
		{
			// Ordinal -1 gives null, 0 picks ArgView1 and any other value picks ArgView2.
			if (paramOrdinal == -1)
				return null;
			return (paramOrdinal == 0 ? ArgView1 : ArgView2).View.GetPropertiesOfNestedCollections();
		}
		#endregion Properties about the result

		#region Rebuild/Maintenance

		/// <summary>
		/// Created in Initialize; OnChanged appends every change to it.
		/// </summary>
		internal virtual ViewLog<T> Log { get; private set; }

		/// <summary>
		/// Held by Maintain across the whole initialize-or-replay step, so two maintenance passes
		/// on the same view do not interleave.
		/// </summary>
		internal readonly object _maintenanceLock = new object();

		protected ViewImpl(bool isUpdateTarget)
			: base(isUpdateTarget)
		{
			ChangeEvents = new ChangeEventSource<ChangeRecord<T>>(this);
		}

		/// <summary>
		/// May not force initialization and maintenance. Should really not do it, because this is the base of View.ToString()
		/// </summary>
		/// <returns></returns>
		public IEnumerable<T> AsQuery()
		{
			// The query is created once and reused on later calls.
			if (_query == null)
				_query = CreateQuery();
			return _query;
		}

		public IEnumerable<T> AsItems()
		{
			// Enumerating the rows goes through GetEnumerator, so this builds the view.
			return from r in this
				   select r.Item;
		}

		internal ViewImpl<T> Clone()
		{
			return Clone(IsUpdateTarget);
		}

		internal virtual ViewImpl<T2> Clone<T2>(LambdaExpression resultSelector)
		{
			throw new NotSupportedException(EMLiveViews.ViewNoResultSelector);
		}

		public Row<T>[] ToArray()
		{
			// Uses the shared empty array for zero rows; otherwise it enumerates the rows, which
			// builds the view.
			if (Count == 0)
				return EmptyArray<Row<T>>.Instance;
			return ((IEnumerable<Row<T>>)this).ToArray();
		}

		internal virtual ViewImpl<T> DestroyOrder()
		{
			return this;
		}

		public override long TimeLastMaintained { get; set; }

		public long TimeLastChanged { get; protected set; }

		public override bool DeferredMaintenance
		{
			get { return _deferredMaintenance; }
		}

		/// <summary>
		/// Tries to start maintaining automatically. (Unless we are already maintaining)
		/// </summary>
		/// <returns>True if maintenance has been performed</returns>
		public override bool Maintain(bool force = false)
		{
			// Returns false while this view is being built or disposed, so a maintenance request
			// that arrives during a build is dropped.
			if (_building || IsDisposedOrDisposing)
				return false;

			lock (_maintenanceLock)
			{
				// A view that only now gets initialized is built from scratch, which already
				// reflects the sources, so the logs need no replay. This comes first so that a
				// view read before anything built it (an aggregation's Value, say) is built.
				if (EnsureInitialized(true))
					return true;

				// Without force, logs are replayed only for a view with deferred maintenance whose
				// source logs have changes; in every other case nothing happens.
				if (!force)
					if (!DeferredMaintenance || !SourceLogsHasChanges)
						return false;

				// The log replay runs through the current Trampoline, and the result reports
				// whether the replay changed rows.
				return Trampoline.Current.EnsureRunning(() =>
				{
					bool changed = MaintainFromLogs();
					TimeLastMaintained = Clock.CurrentTicks;
					return changed;
				});
			}
		}

		/// <summary>
		/// A subclass returning true makes Initialize alone count as built, so the separate rebuild
		/// step is skipped.
		/// </summary>
		protected virtual bool IsBuiltAfterInitialization
		{
			get { return false; }
		}

		// Means "makes sure that the state is as least as advanced as specified"
		public bool EnsureInitialized()
		{
			return EnsureInitialized(false);
		}

		/// <summary>
		/// Moves the state forward: an uninitialized view becomes Initialized, or Built if
		/// IsBuiltAfterInitialization, and with build set it becomes Built. It returns true only if
		/// Initialize ran during this call. For example, a fresh view called with build true is
		/// initialized, rebuilt and marked Built, and the call returns true; an Initialized view
		/// called with build true is rebuilt, and the call returns false.
		/// </summary>
		public override bool EnsureInitialized(bool build)
		{
			Assert.IsValidEnum(_state);

			if (IsDisposedOrDisposing || _state == ViewState.Built || _building)
				return false;

			// The flag is cleared in the finally block even if Initialize throws; the state is
			// then left unchanged, so a later call tries again.
			_building = true;
			try
			{
				bool wasInitialized = (_state == ViewState.Initialized);
				if (!wasInitialized)
				{
					Initialize();
					_state = IsBuiltAfterInitialization ? ViewState.Built : ViewState.Initialized;
				}

				if (build && _state != ViewState.Built)
				{
					InternalRebuildOperator();
					// The tracker subscribed to whatever items existed during Initialize; the
					// reset sentinel makes it re-enumerate and listen to the freshly built items.
					if (_itemListener != null)
						_itemListener.ApplyChange(ChangeRecord<T>.ResetSentinel);
					_state = ViewState.Built;
				}

				// The wrapper is refreshed whenever the view ends up built, including when it was
				// already built before this call.
				if (_state == ViewState.Built && _wrapper != null)
					_wrapper.RefreshWhenRowsInitialized();

				return !wasInitialized;
			}
			finally
			{
				_building = false;
			}
		}

		/// <summary>
		/// After this is done, Maintain() and operator execution should work.
		/// </summary>
		protected virtual void Initialize()
		{
			// Argument views are fully built first, so this view's listeners and its later rebuild
			// read initialized sources.
			PerformArgumentAction(arg => arg.View.EnsureInitialized(true));

			if (Transformation != null)
			{
				// The tracker's item sequence is a lazy projection over this view's rows, so each
				// reset re-reads the current items.
				_itemListener = new ItemChangeTracker<T>(this.Select(x => x.Item), CreateResulItemListener());
				_itemListener.ItemChanged += OnItemChanged;
			}
			// Each argument view is asked for notifications on exactly the property paths that
			// this view's expressions read.
			foreach (var pair in GetUsedPropertyPaths())
				GetArgView(pair.Key).RequestChangeNotificationsFor(pair.Value);

			// OnChanged appends to Log, so the Log is created before the arguments start
			// listening.
			Log = new ViewLog<T>();

			PerformArgumentAction(arg => arg.StartListening());
		}
		#endregion Rebuild/Maintenance

		#region Listeners
		public override void Rebuild()
		{
			// True means this call did the first initialization and build, so there is nothing
			// more to rebuild.
			if (EnsureInitialized(true))
				// already built
				return;

			if (MarkRowsAsDetachedBeforeRebuild)
				MarkRowsAsDetached();
			InternalRebuildOperator();

			// The reset goes through OnChanged, so it is logged and sent, and it makes the item
			// tracker re-subscribe to all items.
			OnChanged(null, ChangeKind.Reset2);
		}

		/// <summary>
		/// Tries to start maintaining automatically. (Unless performing maintainance currently)
		/// </summary>
		/// <returns>True if a source view has been maintained</returns>
		public bool MaintainSources()
		{
			return AnyOfArguments(arg => arg.View.Maintain(), false);
		}

		/// <summary>
		/// Sources are brought current before RebuildCore reads them. Their logs are reset
		/// afterwards, so changes already contained in the rebuilt rows are not replayed later.
		/// </summary>
		private void InternalRebuildOperator()
		{
			MaintainSources();
			RebuildCore();
			ResetSourceLogs();
			TimeLastMaintained = Clock.GetTicks();
		}

		public override void PurgeEmptyGroups()
		{
			// nop
		}

		protected virtual IPropertyChangeListener<T> CreateResulItemListener()
		{
			// Items that have a row type, and value-type items, get the empty listener, so no item
			// property changes are tracked for them; other reference items get the default
			// listener.
			if (Transformation.GetRowType() != null || typeof(T).IsValueType)
				return PropertyChangeListener<T>.Empty;
			return new DefaultPropertyChangeListener<T>(PropertyChangeListener<T>.CreateDefault());
		}

		/// <summary>
		/// Runs when a tracked item raises a property change. The view is maintained first, then an
		/// Edited change is raised for every top-level row holding the item, with the row's
		/// position in the sequence as its ordinal; for example, an item in rows 0 and 3 yields two
		/// Edited changes with ordinals 0 and 3.
		/// </summary>
		private void OnItemChanged(T item)
		{
			if (IsDisposedOrDisposing)
				return;
			
			Maintain();

			int ordinal = 0;
			foreach (Row<T> row in AsRowSequence())
				{
					if (row.Nesting == 0 && row.HasItem(item))
						OnChanged(row, ChangeKind.Edited, ordinal);
					ordinal++;
				}
		}
		#endregion Listeners

		#region Listeners used by base implementation
		// <paramOrdinal, definingExpresion>
		protected virtual List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
		{
			// A null key means the parameters of the expression map to argument ordinals by
			// position; the transformation's item expression is registered that way.
			var ret = new List<KeyValuePair<int?, LambdaExpression>>();
			if (Transformation != null)
				CollectionExtensions.Add(ret, default(int?), Transformation.ItemExpression);
			return ret;
		}

		/// <summary>
		/// Each path gets its argument ordinal from the explicit key or, if there is none, from the
		/// index of the parameter that the path starts at. For example, with a null key, in (a, b)
		/// =&gt; a.X + b.Y the path a.X maps to 0 and b.Y maps to 1.
		/// </summary>
		protected virtual IEnumerable<KeyValuePair<int, PropertyPath>> GetUsedPropertyPaths()
		{
			foreach (var exp in GetUsedExpressions())
			{
				foreach (var pair in PropertyPath.ExtractPaths(exp.Value))
					yield return new KeyValuePair<int, PropertyPath>(exp.Key ?? exp.Value.Parameters.IndexOf(pair.Key), pair.Value);
			}
		}

		protected bool RaiseRowPropertyChangeEvents
		{
			get { return ProducesNewRows; }
		}

		private bool ShouldRaiseRowPropertyChangeEvent(ChangeRecord<T> change)
		{
			// Only Edited and Replaced changes, and only on views that produce new rows, also
			// raise a property change on the row itself.
			return ((change.ChangeType == ChangeKind.Edited || change.ChangeType == ChangeKind.Replaced) && RaiseRowPropertyChangeEvents);
		}

		/// <summary>
		/// Every change takes the same steps in this order: repair, detach or add-new callback,
		/// log, send, item tracker, timestamp.
		/// </summary>
		internal virtual void OnChanged(ChangeRecord<T> change)
		{
			if (IsDisposedOrDisposing)
				return;

			RepairChange(ref change);

			#region Detaching rows from views
			if (change.ChangeType == ChangeKind.Removed2)
			{
				// Removed rows are detached automatically only when this view produces its own
				// rows.
				if (MarkRemovedRowsDetachedAutomatically)
					change.Source.Detach();
			}
			else if (change.ChangeType == ChangeKind.Added2 && _addNewHandler != null)
			{
				_addNewHandler(change.Source);
			}
			#endregion

			Log.Add(change);
			SendChange(change);

			// Keeps the tracker's subscriptions in step with the rows that were added, removed or
			// replaced.
			if (_itemListener != null)
				_itemListener.ApplyChange(change);

			TimeLastChanged = Clock.GetTicks();
		}

		protected virtual void SendChange(ChangeRecord<T> change)
		{
			ChangeEvents.Send(change);

			if (ShouldRaiseRowPropertyChangeEvent(change))
			{
				change.Source.OnPropertyChanged(change);
			}
		}

		internal virtual bool KeepsOwnRowCollection { get { return true; } }

		[Conditional("DEBUG")]
		void ValidateChange(ChangeRecord<T> change, bool afterChange)
		{
			Action validateNotMaintaining = () => { };
			Action<bool> validateRowCollection = shouldContain =>
				{
					if (_provideItemOrdinals)
					{
					}
				};
			Action validateItemChanged = () => { };

			switch (change.ChangeType)
			{
				case ChangeKind.Added2:
					if (afterChange)
						validateNotMaintaining();
					validateRowCollection(afterChange);
					break;
				case ChangeKind.Replaced:
					if (KeepsOwnRowCollection && !DeferredMaintenance)
						validateNotMaintaining();
					validateRowCollection(true);
					validateItemChanged();
					break;
				case ChangeKind.Edited:
					if (KeepsOwnRowCollection && !DeferredMaintenance)
						validateNotMaintaining();
					validateRowCollection(true);
					break;
				case ChangeKind.Removed2:
					if (!afterChange)
						validateNotMaintaining();
					validateRowCollection(!afterChange);
					validateItemChanged();
					break;
				default:
					break;
			}
		}

		private void RepairChange(ref ChangeRecord<T> change)
		{
			// For views that produce new rows, a Removed2 record takes the removed row's current
			// item as its value, so the record carries the item the row held.
			if (ProducesNewRows && change.ChangeType == ChangeKind.Removed2)
			{
				// Restore the expected item of the removed row
				change = change.WithValue(change.Source.Item);
			}
		}

		internal void OnChanged(IEnumerable<ChangeRecord<T>> es)
		{
			foreach (var change in es)
				OnChanged(change);
		}

		internal void OnChanged(Row<T> row, ChangeKind changeType)
		{
			OnChanged(row, changeType, -1);
		}

		internal void OnChanged(Row<T> row, ChangeKind changeType, int ordinal)
		{
			OnChanged(ChangeRecord<T>.CreateWithValue(row, changeType, ordinal));
		}

		internal void OnReplaced(Row<T> row, T oldItem)
		{
			OnReplaced(row, oldItem, -1);
		}

		internal void OnReplaced(Row<T> row, T oldItem, int ordinal)
		{
			OnChanged(new ChangeRecord<T>(row, ChangeKind.Replaced, ordinal, oldItem));
		}

		/// <summary>
		/// An item replacement becomes a Replaced record that carries the old item; otherwise the
		/// change is a plain Edited record. The ordinal is -1 when the caller gives no position.
		/// </summary>
		internal void OnEdited(Row<T> row, bool itemReplaced, T oldItem, int ordinal = -1)
		{
			if (itemReplaced)
			{
				OnReplaced(row, oldItem, ordinal);
			}
			else
			{
				OnChanged(row, ChangeKind.Edited, ordinal);
			}
		}

		protected static ChangeRecord<T> CreateChange(Row<T> row, ChangeKind changeType, int ordinal)
		{
			// Builds a record whose value is null, unlike CreateWithValue.
			return new ChangeRecord<T>(row, changeType, ordinal, null);
		}

		internal bool MarkRemovedRowsDetachedAutomatically { get { return ProducesNewRows; } }
		internal virtual bool MarkRowsAsDetachedBeforeRebuild { get { return ProducesNewRows; } }

		internal void MarkRowsAsDetached()
		{
			// The rows are copied to a list first, so each Detach call runs over a fixed snapshot
			// rather than the live enumeration.
			var rows = this.ToList();
			foreach (Row<T> row in rows)
			{
				row.Detach();
			}
		}

		#endregion Listeners used by base implementation

		/// <summary>
		/// Return null if the T doesn't have a parameterless public available
		/// </summary>
		public virtual Func<T> CreateNewItem
		{
			// Null when ItemFactory has no default factory for T; otherwise the getter wraps that
			// factory's Create method.
			get { return ItemFactory<T>.Default == null ? null : new Func<T>(ItemFactory<T>.Default.Create); ; }
		}

		#region Anonymous Type Check
		internal override void CheckAnonymousTypesUsage()
		{
			// Nested views and views with enhanced items are exempt from this check.
			if (Wrapper.Nesting > 0 || ItemsAreEnhanced)
				return;

			var transf = Transformation;
			if (transf != null && OpType != OperatorType.Grouping
				&& EnhancedTypeFactory.AsPropertyNew(transf.ItemExpression.Body) != null)
			{
				// For a non-grouping transformation whose body AsPropertyNew recognizes, the
				// InvalidOperationException is thrown from a callback posted through
				// Synced.PostToCurrent, not from this call.
				Synced.PostToCurrent(() =>
					{
						throw new InvalidOperationException(StringExtensions.InvariantFormat(EMLiveViews.ViewItemEnhancementNonDynamicAnonymous,
							transf.ItemExpression));
					}, false);
			}

		}
		#endregion

		#region IList<Row<T>> Members
		public IEnumerator<Row<T>> GetEnumerator()
		{
			// Any enumeration builds the view first.
			EnsureInitialized(true);
			return GetEnumeratorCore();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override IEnumerable<ViewRow> AsRowSequence()
		{
			// Yields the typed rows as ViewRow items, lazily, and disposes the enumerator when the
			// sequence ends or is abandoned.
			using (var enumerator = GetEnumerator())
				while (enumerator.MoveNext())
				{
					var row = enumerator.Current;
					yield return row;
				}
		}
		void IList<Row<T>>.Insert(int index, Row<T> row)
		{
			throw new NotSupportedException();
		}

		void ICollection<Row<T>>.Add(Row<T> item)
		{
			throw new NotSupportedException();
		}

		Row<T> IList<Row<T>>.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Subclasses that support positional access override this; the base throws the exception
		/// built by EnumValidator.InvalidState.
		/// </summary>
		public virtual Row<T> this[int ordinal]
		{
			get
			{
				throw EnumValidator.InvalidState(Type == Visibility.Group);
			}
		}
		public override bool Contains(ViewRow row)
		{
			return Contains(row as Row<T>);
		}

		public bool Contains(Row<T> row)
		{
			// Compares rows by reference in a linear scan; the scan enumerates the view and so
			// builds it.
			if (row == null)
				return false;
			foreach (var myRow in this)
			{
				if (myRow == row)
					return true;
			}
			return false;
		}

		public bool Contains(T item)
		{
			// Compares items with the default equality comparer in a linear scan over the rows.
			var comparer = EqualityComparer<T>.Default;
			foreach (var row in this)
			{
				if (comparer.Equals(item, row.Item))
					return true;
			}
			return false;
		}

		public virtual int IndexOf(Row<T> row)
		{
			// Only group views are searched by position through the indexer; every other view
			// returns -1.
			if (Type == Visibility.Group)
			{
				for (int i = 0; i < Count; i++)
				{
					if (row == this[i])
					return i;
				}
			}
			return -1;
		}

		public virtual int IndexOf(T item)
		{
			var comparer = EqualityComparer<T>.Default;
			// Returns the position of the first row whose item equals the given item by default
			// equality, using the indexer.
			for (int i = 0; i < Count; i++)
			{
				if (comparer.Equals(item, this[i].Item))
					return i;
			}
			return -1;
		}

		public bool IsReadOnly
		{
			// Counts as read-only only when adding, editing and deleting are all disallowed.
			get { return !CanAddNew && !CanEdit && !CanDelete; }
		}

		public void CopyTo(Row<T>[] array, int arrayIndex)
		{
			// The arguments are checked against Count before anything is copied.
			CollectionExtensions.CheckCopyToArgs(array, arrayIndex, Count);
			if (Count == 0)
				return;

			foreach (var row in this)
				array[arrayIndex++] = row;
		}

		bool ICollection<Row<T>>.Remove(Row<T> row)
		{
			// Membership is confirmed first; the row itself performs the deletion through Delete.
			if (!Contains(row))
				return false;
			row.Delete();
			return true;
		}

		void IList<Row<T>>.RemoveAt(int ordinal)
		{
			this[ordinal].Delete();
		}

		void ICollection<Row<T>>.Clear()
		{
			Clear();
		}
		#endregion
	}
}
