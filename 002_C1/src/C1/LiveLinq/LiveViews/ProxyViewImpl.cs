/*
 * Wraps another ViewImpl<T>, held in Real, and passes queries, maintenance, updates and
 * descriptive properties on to it, so the wrapped view can be swapped without callers changing
 * their reference. The Real setter does the core work. It detaches events, listener links and any
 * maintenance deferral from the old view and attaches them to the new one. It raises
 * DeferredMaintenanceChanged and a Moved change when the swap alters what callers see. Change
 * records from Real are re-sent through the proxy's own ChangeEvents. DeferMaintenance counts
 * nested deferrals locally, so a single deferral on Real covers all of them and carries over to a
 * new view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.LiveLinq;
using System.Xml.Linq;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq.LiveViews
{
	[QueryXmlWriter.SerializedOperator]
	internal class ProxyViewImpl<T> : ViewImpl<T>
	{
		/// <summary>
		/// Setting the same instance does nothing. Otherwise the order matters: the old view is
		/// fully detached before _real changes, and the new view is wired up before it is
		/// initialized.
		/// </summary>
		protected ViewImpl<T> Real
		{
			get { return _real; }
			set
			{
				if (_real == value)
					return;

				var old = _real;
				// Starts as Disposable.Empty, so on the first assignment this dispose does
				// nothing.
				_realListenerDependency.Dispose();
				if (_real != null)
				{
					_real.ChangeEvents.Unsubscribe(_changeHandler);
					_real.DeferredMaintenanceChanged -= _real_DeferredMaintenanceChangedHandler;
				}
				if (_realDeferMaintenance != null)
				{
					_realDeferMaintenance.Dispose();
					_realDeferMaintenance = null;
				}

				// Read while the old view is still in place, so a difference from the new view's
				// deferred state can raise DeferredMaintenanceChanged below.
				var wasDM = DeferredMaintenance;

				_real = value;

				if (_real != null)
				{
					// The lambda reads ChangeEvents only when a change arrives. It therefore works
					// even though the constructor assigns ChangeEvents after setting Real.
					_changeHandler = _real.ChangeEvents.Subscribe(new ChangeHandler<ChangeRecord<T>>(
						(s, c) => ChangeEvents.Send(c)));
					_realListenerDependency = _real.Listeners.Subscribe(Listeners);
					_real.DeferredMaintenanceChanged += _real_DeferredMaintenanceChangedHandler;
					// Carries outstanding deferrals over. Example: if callers still hold two
					// DeferMaintenance tokens on the proxy, the old view's deferral was released
					// above and a fresh one is taken here, so both tokens keep applying.
					if (_deferMaintenanceLevel > 0)
						_realDeferMaintenance = _real.DeferMaintenance();
					if (ChangeWrapper)
						_real._wrapper = Wrapper;
				}

				if (wasDM != DeferredMaintenance)
					OnDeferredMaintenanceChanged();
				// Catch-up is needed only when the replaced view was already past
				// ViewState.Created. The new view is asked to build only if the old one was Built,
				// and a Moved change then notifies subscribers of the swap.
				if (old != null && old.State != ViewState.Created)
				{
					_real.EnsureInitialized(old.State == ViewState.Built);
					OnChanged(null, ChangeKind.Moved);
				}
			}
		}
		/// <summary>
		/// Subclasses return true to have the proxy's Wrapper installed on each view assigned to
		/// Real.
		/// </summary>
		protected virtual bool ChangeWrapper
		{
			get { return false; }
		}

		/// <summary>
		/// Link that feeds the proxy's Listeners into Real's Listeners; it is disposed and replaced
		/// whenever Real changes.
		/// </summary>
		IDisposable _realListenerDependency = Disposable.Empty;

		/// <summary>
		/// IsUpdateTarget comes from the wrapped view, or is false when none is given. The handler
		/// delegate is stored before Real is set because the setter subscribes it.
		/// </summary>
		public ProxyViewImpl(ViewImpl<T> real)
			: base(real != null ? real.IsUpdateTarget : false)
		{
			_real_DeferredMaintenanceChangedHandler = _real_DeferredMaintenanceChanged;

			Real = real;
			ChangeEvents = new ChangeEventSource<ChangeRecord<T>>(this);
		}

		protected override IEnumerable<T> CreateQuery()
		{
			return Real.AsQuery();
		}

		/// <summary>
		/// Clones the wrapped view and wraps the copy through the virtual Clone(ViewImpl&lt;T&gt;),
		/// so a subclass that overrides it can keep its own type.
		/// </summary>
		internal override ViewImpl<T> Clone(bool isUpdateTarget)
		{
			return Clone(Real.Clone(isUpdateTarget));
		}

		internal override bool MaintainFromLogs()
		{
			return Real.MaintainFromLogs();
		}

		protected override void RebuildCore()
		{
			Real.Rebuild();
		}

		protected override IEnumerator<Row<T>> GetEnumeratorCore()
		{
			return Real.GetEnumerator();
		}

		public override Visibility Type
		{
			get { return Real.Type; }
		}

		public override void RebuildRecursive()
		{
			Real.RebuildRecursive();
		}

		public override bool IsDeletedStateAvailable
		{
			get { return Real.IsDeletedStateAvailable; }
		}

		protected override int GetCount()
		{
			return Real.Count;
		}

		public override OperatorType OpType
		{
			get
			{
				return Real.OpType;
			}
		}

		public override IViewArgument ArgView1
		{
			get
			{
				return Real.ArgView1;
			}
		}

		public override IViewArgument ArgView2
		{
			get
			{
				return Real.ArgView2;
			}
		}

		public override IEnumerable<ViewRow> AsRowSequence()
		{
			return Real.AsRowSequence();
		}

		internal override bool CanMaintainView(ViewImpl view, ViewImpl attachedOwner)
		{
			return Real.CanMaintainView(view, attachedOwner);
		}

		public override bool Contains(ViewRow row)
		{
			return Real.Contains(row);
		}
		protected override PropertyDescriptorCollection CreateItemPropertyCollection()
		{
			return Real.ItemProperties;
		}
		public override Func<T> CreateNewItem
		{
			get { return Real.CreateNewItem; }
		}
		/// <summary>
		/// Updates made through the proxy target the wrapped view.
		/// </summary>
		internal override ViewImpl UpdateTarget
		{
			get { return Real; }
		}

		public override bool CanAddNew { get { return Real.CanAddNew; } }

		internal override ViewRow[] AddNewOpInternal(ItemAddingOutput output)
		{
			return Real.AddNewOpInternal(output);
		}

		public override bool CanDelete { get { return Real.CanDelete; } }
		public override void Delete(ViewRow row)
		{
			Real.Delete(row);
		}
		public override bool CanClear { get { return Real.CanClear; } }
		public override void Clear()
		{
			Real.Clear();
		}
		protected override TypedDescriptorCollection CreateRowPropertyCollection()
		{
			return Real.Properties;
		}
		public override void InitUpdaterProperties(PropertyBinding[] properties)
		{
			Real.InitUpdaterProperties(properties);
		}


		/// <summary>
		/// False while no view is wrapped.
		/// </summary>
		public override bool DeferredMaintenance
		{
			get { return Real != null && Real.DeferredMaintenance; }
		}

		private void _real_DeferredMaintenanceChanged(object sender, EventArgs e)
		{
			OnDeferredMaintenanceChanged();
		}

		/// <summary>
		/// Nested deferrals share one deferral on Real: the first call takes it, and only the last
		/// returned token to be disposed releases it. Example: two calls raise the level to 2 with
		/// one Real deferral. Disposing one token leaves level 1 and keeps the deferral held.
		/// Disposing the other drops the level to 0 and releases it.
		/// </summary>
		public override IDisposable DeferMaintenance()
		{
			++this._deferMaintenanceLevel;
			if (this._realDeferMaintenance == null)
				this._realDeferMaintenance = Real.DeferMaintenance();
			return Disposable.Create(() =>
			{
				--this._deferMaintenanceLevel;
				if (this._deferMaintenanceLevel == 0)
				{
					var d = this._realDeferMaintenance;
					this._realDeferMaintenance = null;
					d.Dispose();
				}
			});
		}


		// answers an equivalent view with ops in correct destroy order
		internal override ViewImpl<T> DestroyOrder()
		{
			var reordered = Real.DestroyOrder();
			// Returns the proxy itself when Real needs no reordering. Otherwise the reordered view
			// is wrapped in a new proxy.
			if (Object.ReferenceEquals(Real, reordered))
				return this;

			return Clone(reordered);
		}

		protected virtual ViewImpl<T> Clone(ViewImpl<T> real)
		{
			return new ProxyViewImpl<T>(real);
		}

		/// <summary>
		/// Repeats the detach steps of the Real setter and also clears the deferral level together
		/// with the deferral held on Real.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_realListenerDependency.Dispose();
				_realListenerDependency = Disposable.Empty;
				if (_real != null)
				{
					_real.ChangeEvents.Unsubscribe(_changeHandler);
					_real.DeferredMaintenanceChanged -= _real_DeferredMaintenanceChangedHandler;
				}
				if (_realDeferMaintenance != null)
				{
					_realDeferMaintenance.Dispose();
					_realDeferMaintenance = null;
					_deferMaintenanceLevel = 0;
				}
			}
			base.Dispose(disposing);
		}
		public override void EnableItemOrdinals()
		{
			// The request is recorded in the proxy's own flag as well as passed on.
			_provideItemOrdinals = true;

			Real.EnableItemOrdinals();
		}
		public override bool EnsureInitialized(bool build)
		{
			return Real.EnsureInitialized(build);
		}

		internal override IEnumerable<T> ExpectedValues
		{
			get { return Real.ExpectedValues; }
		}

		protected override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath itemProperty)
		{
			return Real.GetPropertiesOfNestedCollections(itemProperty);
		}
		public override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollections()
		{
			return Real.GetPropertiesOfNestedCollections();
		}
		protected override bool HasRowsOfCore(ViewImpl<T> view)
		{
			return Real.HasRowsOf(view);
		}
		public override int IndexOf(T item)
		{
			return Real.IndexOf(item);
		}

		public override int IndexOf(Row<T> row)
		{
			return Real.IndexOf(row);
		}
		/// <summary>
		/// Nothing to set up locally; Real initializes the contents through the forwarded
		/// EnsureInitialized.
		/// </summary>
		protected override void Initialize()
		{
		}
		public override bool ItemsAreEnhanced
		{
			get { return Real.ItemsAreEnhanced; }
		}
		public override Type ItemType
		{
			get { return Real.ItemType; }
		}
		internal override bool KeepsOwnRowCollection
		{
			get
			{
				return Real.KeepsOwnRowCollection;
			}
		}
		public override bool Maintain(bool force = false)
		{
			return Real.Maintain(force);
		}
		public override ViewMaintenanceMode MaintenanceMode
		{
			get
			{
				return Real.MaintenanceMode;
			}
			set
			{
				Real.MaintenanceMode = value;
			}
		}
		internal override void OnChanged(ChangeRecord<T> change)
		{
			Real.OnChanged(change);
		}
		public override ViewOrder Order
		{
			get
			{
				return Real.Order;
			}
		}
		public override ViewOrder OrderForNewOperators
		{
			get
			{
				return Real.OrderForNewOperators;
			}
		}
		public override void PurgeEmptyGroups()
		{
			Real.PurgeEmptyGroups();
		}
		public override void Rebuild()
		{
			Real.Rebuild();
		}
		public override IPropertyProvider ResultInfo
		{
			get { return Real.ResultInfo; }
		}
		public override bool SupportsItemOrdinals
		{
			get { return Real.SupportsItemOrdinals; }
		}

		public override Row<T> this[int ordinal]
		{
			get { return Real[ordinal]; }
		}

		public override long TimeLastMaintained
		{
			get { return Real.TimeLastMaintained; }
			set { Real.TimeLastMaintained = value; }
		}
		public override ViewBase<T> Transformation
		{
			get { return Real.Transformation; }
		}
		internal override void ValidateAnyway(bool suppressItemValidation)
		{
			Real.ValidateAnyway(suppressItemValidation);
		}
		internal override bool MarkRowsAsDetachedBeforeRebuild
		{
			get { return Real.MarkRowsAsDetachedBeforeRebuild; }
		}

		internal override bool OpTreeReshapesItems
		{
			get
			{
				return Real.OpTreeReshapesItems;
			}
		}

		internal override bool ProducesNewRows
		{
			get { return Real.ProducesNewRows; }
		}
		internal override XElement ToXml()
		{
			return Real.ToXml();
		}
		internal override void TraceSources()
		{
			Real.TraceSources();
		}
		internal override ViewLog<T> Log
		{
			get { return Real.Log; }
		}

		public override void Load(bool ignoreCache)
		{
			// Real is loaded first; the base class then runs its own load steps for the proxy.
			Real.Load(ignoreCache);
			base.Load(ignoreCache);
		}

		public override void OnExpectedToBeLoaded()
		{
			Real.OnExpectedToBeLoaded();
		}

		/// <summary>
		/// Subscription to Real.ChangeEvents, kept so it can be removed when Real changes or the
		/// proxy is disposed.
		/// </summary>
		ChangeSubscription<ChangeRecord<T>> _changeHandler;

		ViewImpl<T> _real;
		private EventHandler _real_DeferredMaintenanceChangedHandler;
		/// <summary>
		/// Deferral held on Real while _deferMaintenanceLevel is above zero; null otherwise.
		/// </summary>
		private IDisposable _realDeferMaintenance;
		/// <summary>
		/// Number of DeferMaintenance tokens handed out by the proxy and not yet disposed.
		/// </summary>
		private int _deferMaintenanceLevel;

		#region Building Support

		public override ITransaction Transaction
		{
			get { return Real.Transaction; }
		}

		public override void SetTransaction(ITransaction value, bool allowPropertyPaths)
		{
			Real.SetTransaction(value, allowPropertyPaths);
		}

		#endregion
	}
}
