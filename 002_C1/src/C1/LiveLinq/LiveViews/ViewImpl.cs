using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// The stages a view goes through: created, initialized (arguments built and listened to) and
	/// built (rows computed). A data view counts as built once it is subscribed to its source.
	/// </summary>
	internal enum ViewState
	{
		Uninitialized = 0,
		Created = Uninitialized,
		Initialized = 1,
		Built = 2,
		Subscribed = Built
	}

	/// <summary>
	/// The untyped part of every view operator: its state, its arguments, listeners, maintenance
	/// mode, the descriptions of its items and rows, and the operations that add and delete items
	/// through it. ViewImpl&lt;T&gt; adds the typed rows.
	/// </summary>
	internal abstract class ViewImpl : IDisposable, IIndexInitializer
	{
		/// <summary>
		/// The key under which a view attached with no explicit key is kept.
		/// </summary>
		internal static readonly object _singletonAttachedObjectKey = new object();

		internal ViewState _state;
		internal View _wrapper;
		internal bool _provideItemOrdinals;
		internal Action<ViewRow> _addNewHandler;

		private bool _disposed;
		private bool _disposing;
		private int _deferLevel;
		private ViewMaintenanceMode _maintenanceMode = ViewMaintenanceMode.Immediate;
		private PropertyDescriptorCollection _itemProperties;
		private TypedDescriptorCollection _rowProperties;
		private ViewImpl _attachedOwner;
		private Dictionary<object, object> _userAttachedObjects;
		internal ITransaction _transaction;
		private Tuple<SourceCollection2, IDisposable> _listenerTracker;

		protected ViewImpl(bool isUpdateTarget)
		{
			IsUpdateTarget = isUpdateTarget;
		}

		/// <summary>
		/// A view whose items are the ones that edits through a join or group write to.
		/// </summary>
		public bool IsUpdateTarget { get; private set; }

		internal ViewState State
		{
			get { return _state; }
		}

		#region Kind and shape of the operator
		public abstract Visibility Type { get; }

		public virtual OperatorType OpType
		{
			get { return OperatorType.Other; }
		}

		public abstract Type ItemType { get; }

		public virtual IViewArgument ArgView1
		{
			get { return null; }
		}

		public virtual IViewArgument ArgView2
		{
			get { return null; }
		}

		public virtual ViewOrder Order
		{
			get { return ViewOrder.NotPreserved; }
		}

		/// <summary>
		/// The order that an operator built on this view may keep.
		/// </summary>
		public virtual ViewOrder OrderForNewOperators
		{
			get { return Order; }
		}

		public virtual bool ItemsAreEnhanced
		{
			get { return false; }
		}

		public virtual IPropertyProvider ResultInfo
		{
			get { return null; }
		}

		internal virtual bool ProducesNewRows
		{
			get { return false; }
		}

		internal virtual bool OpTreeReshapesItems
		{
			get { return AnyOfArguments(a => a.View.OpTreeReshapesItems, false); }
		}

		internal virtual bool HasRowsOf(ViewImpl view)
		{
			return view == this;
		}

		/// <summary>
		/// The view that edits made through this one go to: the view itself for a view over a
		/// source collection, the source view for operators that pass rows on, null for views
		/// whose rows can't be written back (aggregations, groupings).
		/// </summary>
		internal virtual ViewImpl UpdateTarget
		{
			get { return this; }
		}

		public virtual bool IsDeletedStateAvailable
		{
			get { return false; }
		}

		public virtual bool SupportsItemOrdinals
		{
			get { return false; }
		}

		public virtual void EnableItemOrdinals()
		{
			_provideItemOrdinals = true;
		}
		#endregion

		#region Arguments
		protected IEnumerable<IViewArgument> Arguments
		{
			get
			{
				var first = ArgView1;
				if (first != null)
					yield return first;
				var second = ArgView2;
				if (second != null)
					yield return second;
			}
		}

		internal IViewArgument GetArgView(int ordinal)
		{
			return ordinal == 0 ? ArgView1 : ordinal == 1 ? ArgView2 : null;
		}

		internal void PerformArgumentAction(Action<IViewArgument> action)
		{
			foreach (var argument in Arguments)
				action(argument);
		}

		/// <summary>
		/// True if the test holds for any argument; every argument is tested, so actions with
		/// side effects run on all of them.
		/// </summary>
		internal bool AnyOfArguments(Func<IViewArgument, bool> test, bool shortCircuit)
		{
			bool result = false;
			foreach (var argument in Arguments)
			{
				if (test(argument))
				{
					result = true;
					if (shortCircuit)
						break;
				}
			}
			return result;
		}

		internal bool SourceLogsHasChanges
		{
			get { return AnyOfArguments(a => a.LogHasChanges, true); }
		}

		internal void ResetSourceLogs()
		{
			PerformArgumentAction(a => a.ResetChangePointer());
		}

		/// <summary>
		/// A view can maintain another one when it is that view or one of its sources.
		/// </summary>
		internal virtual bool CanMaintainView(ViewImpl view, ViewImpl attachedOwner)
		{
			if (view == this || view == attachedOwner)
				return true;
			return AnyOfArguments(a => a.View.CanMaintainView(view, attachedOwner), true);
		}

		internal static void MakeNonUpdatable(IEnumerable<PropertyBinding> bindings)
		{
			foreach (var binding in bindings)
				binding.DisableUpdate();
		}
		#endregion

		#region Rows
		protected abstract int GetCount();

		public int Count
		{
			get
			{
				Maintain(false);
				return GetCount();
			}
		}

		public abstract IEnumerable<ViewRow> AsRowSequence();

		public abstract bool Contains(ViewRow row);

		internal View Wrapper
		{
			get
			{
				if (_wrapper == null)
					_wrapper = CreateWrapperUntyped();
				return _wrapper;
			}
		}

		internal abstract View CreateWrapperUntyped();

		internal virtual void OnRowUnpinning(ViewRow row)
		{
		}

		/// <summary>
		/// Objects that belong to the view and live as long as it does (such as the aggregation
		/// views made over it), by key; a missing key reads as null.
		/// </summary>
		internal System.Collections.Hashtable DependentObjectsBag
		{
			get
			{
				if (_dependentObjects == null)
					_dependentObjects = new System.Collections.Hashtable();
				return _dependentObjects;
			}
		}

		private System.Collections.Hashtable _dependentObjects;

		/// <summary>
		/// Whether views made over this one can be kept up to date from its changes.
		/// </summary>
		internal virtual bool CanMaintain()
		{
			return !IsDisposedOrDisposing;
		}
		#endregion

		#region Item and row descriptions
		protected abstract PropertyDescriptorCollection CreateItemPropertyCollection();

		internal PropertyDescriptorCollection ItemProperties
		{
			get
			{
				if (_itemProperties == null)
					_itemProperties = CreateItemPropertyCollection();
				return _itemProperties;
			}
		}

		protected abstract TypedDescriptorCollection CreateRowPropertyCollection();

		internal TypedDescriptorCollection Properties
		{
			get
			{
				if (_rowProperties == null)
					_rowProperties = CreateRowPropertyCollection();
				return _rowProperties;
			}
		}

		/// <summary>
		/// The row properties that data binding sees.
		/// </summary>
		internal TypedDescriptorCollection PublicProperties
		{
			get { return Properties; }
		}

		/// <summary>
		/// The property that stands for a row as a whole, if the view has one.
		/// </summary>
		public virtual PropertyDescriptor DefaultPublicProperty
		{
			get { return null; }
		}

		/// <summary>
		/// Lets the operator know which properties of its items are read through its rows, so
		/// it can pass them on to the view that is updated.
		/// </summary>
		public virtual void InitUpdaterProperties(PropertyBinding[] properties)
		{
			var target = UpdateTarget;
			if (target != null && target != this)
				target.InitUpdaterProperties(properties);
		}

		void IIndexInitializer.Init(PropertyBinding[] bindings)
		{
			InitUpdaterProperties(bindings);
		}

		public virtual IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollections()
		{
			return GetPropertiesOfNestedCollectionCore(null);
		}

		public IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollections(PropertyPath itemProperty)
		{
			return GetPropertiesOfNestedCollectionCore(itemProperty);
		}

		/// <summary>
		/// The properties of the items of a collection reached through the given item property
		/// (or of the items themselves for null), when this view can tell them.
		/// </summary>
		protected virtual IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath itemProperty)
		{
			if (itemProperty == null)
				return ItemProperties.Cast<PropertyDescriptor>();
			var type = itemProperty.LastPropertyType;
			var elementType = type == null ? null : ReflectionExtensions.GetSequenceElementType(type);
			return elementType == null ? null : TypeDescriptor.GetProperties(elementType).Cast<PropertyDescriptor>();
		}

		internal virtual void CheckAnonymousTypesUsage()
		{
		}
		#endregion

		#region Building and maintenance
		public abstract bool EnsureInitialized(bool build);

		public abstract bool Maintain(bool force = false);

		public abstract void Rebuild();

		/// <summary>
		/// Rebuilds the sources first, then this view.
		/// </summary>
		public virtual void RebuildRecursive()
		{
			PerformArgumentAction(a => a.View.RebuildRecursive());
			Rebuild();
		}

		public virtual void PurgeEmptyGroups()
		{
		}

		public abstract long TimeLastMaintained { get; set; }

		public virtual ViewMaintenanceMode MaintenanceMode
		{
			get { return _maintenanceMode; }
			set
			{
				if (_maintenanceMode == value)
					return;
				var wasDeferred = DeferredMaintenance;
				_maintenanceMode = value;
				if (wasDeferred != DeferredMaintenance)
					OnDeferredMaintenanceChanged();
			}
		}

		/// <summary>
		/// True while changes are only logged and applied later: the view is in deferred mode,
		/// maintenance is deferred by a scope, or a source defers its own.
		/// </summary>
		public virtual bool DeferredMaintenance
		{
			get { return _deferredMaintenance; }
		}

		internal bool _deferredMaintenance
		{
			get
			{
				return _maintenanceMode == ViewMaintenanceMode.Deferred || _deferLevel > 0
					|| AnyOfArguments(a => a.View.DeferredMaintenance, true);
			}
		}

		internal event EventHandler DeferredMaintenanceChanged;

		protected void OnDeferredMaintenanceChanged()
		{
			var handler = DeferredMaintenanceChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Called when a source's deferral changes; passes the change on.
		/// </summary>
		internal void UpdateDeferredMaintenance()
		{
			OnDeferredMaintenanceChanged();
		}

		/// <summary>
		/// Defers maintenance until the returned scope is disposed; the view is then brought up to
		/// date.
		/// </summary>
		public virtual IDisposable DeferMaintenance()
		{
			var wasDeferred = DeferredMaintenance;
			_deferLevel++;
			if (!wasDeferred)
				OnDeferredMaintenanceChanged();
			return Disposable.Create(() =>
			{
				_deferLevel--;
				if (!DeferredMaintenance)
				{
					OnDeferredMaintenanceChanged();
					Maintain(true);
				}
			});
		}

		public virtual void Load(bool ignoreCache)
		{
			EnsureInitialized(true);
		}

		public virtual void OnExpectedToBeLoaded()
		{
			PerformArgumentAction(a => a.View.OnExpectedToBeLoaded());
		}
		#endregion

		#region Listeners
		/// <summary>
		/// Who listens to this view: its own subscribers and the views built on it.
		/// </summary>
		internal SourceCollection2 Listeners
		{
			get
			{
				if (_listenerTracker == null)
					_listenerTracker = CreateListenerTracker();
				return _listenerTracker.Item1;
			}
		}

		protected virtual Tuple<SourceCollection2, IDisposable> CreateListenerTracker()
		{
			return Tuple.Create<SourceCollection2, IDisposable>(new SourceCollection2(), Disposable.Empty);
		}

		internal bool HasListeners
		{
			get { return Listeners.IsActive; }
		}

		internal void IncreaseListenerCount(Delegate listener)
		{
			Listeners.IncreaseListenerCount(listener);
		}

		internal void DecreaseListenerCount(Delegate listener)
		{
			Listeners.DecreaseListenerCount(listener);
		}
		#endregion

		#region Attached views
		internal Dictionary<object, object> UserAttachedObjects
		{
			get
			{
				if (_userAttachedObjects == null)
					_userAttachedObjects = new Dictionary<object, object>();
				return _userAttachedObjects;
			}
		}

		internal bool IsAttachedToAnotherView
		{
			get { return _attachedOwner != null; }
		}

		internal ViewImpl AttachedOwner
		{
			get { return _attachedOwner; }
		}

		internal void AttachTo(ViewImpl owner)
		{
			_attachedOwner = owner;
		}
		#endregion

		#region Adding and deleting through the view
		public virtual bool CanAddNew
		{
			get
			{
				var target = UpdateTarget;
				return target != null && target != this && target.CanAddNew;
			}
		}

		internal virtual void PrepareForAddNew()
		{
		}

		internal virtual void UseItemFactory(IItemFactoryProvider provider)
		{
		}

		/// <summary>
		/// Adds a new item through the operator and returns the rows of this view that came of
		/// it.
		/// </summary>
		internal virtual ViewRow[] AddNewOpInternal(ItemAddingOutput output)
		{
			var added = new List<ViewRow>();
			Action<ViewRow> handler = added.Add;
			var previous = _addNewHandler;
			_addNewHandler = previous == null ? handler : (Action<ViewRow>)Delegate.Combine(previous, handler);
			try
			{
				AddNewCore(output);
				Maintain(true);
			}
			finally
			{
				_addNewHandler = previous;
			}
			return added.ToArray();
		}

		/// <summary>
		/// Adds a new item through the view and returns its row here; the new item is
		/// committed at once.
		/// </summary>
		/// <summary>
		/// Adds a new item through the view and returns its first row.
		/// </summary>
		internal ViewRow AddNewTakePrimary(ItemAddingOutput output)
		{
			return AddNewOpInternal(output).FirstOrDefault();
		}

		internal ViewRow AddNew()
		{
			var output = new ItemAddingOutput();
			var rows = AddNewOpInternal(output);
			if (output.Commit != null)
				output.Commit();
			return rows.FirstOrDefault();
		}

		protected virtual void AddNewCore(ItemAddingOutput output)
		{
			var target = UpdateTarget;
			if (target == null || target == this)
				throw new NotSupportedException(EMLiveViews.ViewOpNotSupported);
			target.AddNewOpInternal(output);
		}

		/// <summary>
		/// True while an item is being added through this view.
		/// </summary>
		internal bool IsAddingNew
		{
			get { return _addNewHandler != null; }
		}

		/// <summary>
		/// Whether the items' properties can be changed through the view.
		/// </summary>
		/// <remarks>
		/// A view over a source collection edits the source's items themselves. A view that
		/// passes rows on edits through its source; one that makes new rows (a projection) writes
		/// back to the source items only when it was made updatable (AsUpdatable).
		/// </remarks>
		public virtual bool CanEdit
		{
			get
			{
				var target = UpdateTarget;
				if (target == null)
					return false;
				if (target == this)
					return true;
				return (!ProducesNewRows || IsUpdateTarget) && target.CanEdit;
			}
		}

		public virtual bool CanDelete
		{
			get
			{
				var target = UpdateTarget;
				return target != null && target != this && target.CanDelete;
			}
		}

		public virtual void Delete(ViewRow row)
		{
			var target = UpdateTarget;
			if (target == null || target == this)
				throw new NotSupportedException(EMLiveViews.ViewOpNotSupported);
			target.Delete(row.GetBaseRow());
		}

		public virtual bool CanClear
		{
			get { return CanDelete; }
		}

		public virtual void Clear()
		{
			foreach (var row in AsRowSequence().ToList())
				Delete(row);
		}

		/// <summary>
		/// What an add-new operation hands back: how to commit or cancel the new item, and the
		/// transactions that the commit or cancel must end.
		/// </summary>
		internal class ItemAddingOutput
		{
			public Action Commit;
			public Action Cancel;
			internal readonly List<ITransaction> Transactions = new List<ITransaction>();

			internal void AddTransaction(ITransaction transaction)
			{
				if (transaction != null && !Transactions.Contains(transaction))
					Transactions.Add(transaction);
			}
		}
		#endregion

		#region Transactions
		public virtual ITransaction Transaction
		{
			get { return _transaction; }
		}

		public virtual void SetTransaction(ITransaction value, bool allowPropertyPaths)
		{
			_transaction = value;
		}

		/// <summary>
		/// The scope of the view's transaction, if it has one.
		/// </summary>
		internal IDisposable TransactionScope()
		{
			var transaction = Transaction;
			return transaction == null ? Disposable.Empty : transaction.Scope();
		}
		#endregion

		#region Diagnostics
		internal virtual XElement ToXml()
		{
			var element = new XElement(GetType().Name);
			foreach (var argument in Arguments)
				element.Add(argument.View.ToXml());
			return element;
		}

		internal virtual void ValidateAnyway(bool suppressItemValidation)
		{
		}
		#endregion

		#region Dispose
		internal bool IsDisposedOrDisposing
		{
			get { return _disposed || _disposing; }
		}

		public void Dispose()
		{
			if (IsDisposedOrDisposing)
				return;
			_disposing = true;
			try
			{
				Dispose(true);
			}
			finally
			{
				_disposing = false;
				_disposed = true;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
				return;
			PerformArgumentAction(a => a.Dispose());
			if (_listenerTracker != null)
				_listenerTracker.Item2.Dispose();
		}

		protected void CheckDisposed()
		{
			if (_disposed)
				throw new ObjectDisposedException(GetType().Name);
		}
		#endregion
	}
}
