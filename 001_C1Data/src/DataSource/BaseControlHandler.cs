/*
 * Binds a data source to a UI control through a pair of linked handlers: a general handler that
 * the control and source are assigned to, and a control-specific "typed" handler found by walking
 * the control's type hierarchy against a static registry. The two share one `_friend` reference,
 * read as `TypedHandler` or `Owner` depending on `IsTypedHandler`, so the typed handler resolves
 * `Control`, `Source` and settings through its owner. Setting `Control` creates the typed handler,
 * which hooks the control's columns; setting a source through `TakeSourceFrom` attaches it and
 * calls `Apply`, which forwards to the typed handler to turn lookup columns into combo columns.
 * Initialization via `ISupportInitialize` defers attaching until `EndInit`, and column edits made
 * by the handler itself are fenced by the `ChangingColumns` counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

using C1.Data.Util;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Utils;

namespace C1.Data.DataSource
{
	public abstract class BaseControlHandler : DependencyObject, IDisposable, ISupportInitialize
	{
		/// <summary>
		/// Holds the typed handler when this is an owner, or the owner when this is a typed
		/// handler; `IsTypedHandler` decides which reading applies.
		/// </summary>
		private BaseControlHandler _friend;
		private IDisposable _ctlAttachment = Disposable.Empty;
		private IDisposable _srcAttachment = Disposable.Empty;
		/// <summary>
		/// Posts deferred work (reattach after `EndInit`, per-column lookup patches); both `Post`
		/// calls in this class pass false as the second argument.
		/// </summary>
		[Obfuscation(Feature = "default", Exclude = true)]
		internal readonly Synced _synced = new Synced();

		/// <summary>
		/// Registry of control type full names to handler types; duplicates are kept, and lookup
		/// returns the first registered match.
		/// </summary>
		[Obfuscation(Feature = "default", Exclude = true)]
		private static List<Tuple<string, Type>> ControlHandlerTypes = new List<Tuple<string, Type>>();

		[Obfuscation(Feature = "default", Exclude = true)]
		internal static void RegisterControlHandlerType(string controlType, Type handlerType)
		{
			ControlHandlerTypes.Add(Tuple.Create(controlType, handlerType));
		}

		/// <summary>
		/// Compares full names with ordinal `Equals`, so a control type is matched only by its
		/// exact full name; returns null when nothing is registered.
		/// </summary>
		internal static Type RequestControlHandlerType(string controlType)
		{
			return ControlHandlerTypes
				.Where(x => controlType.Equals(x.Item1))
				.Select(x => x.Item2)
				.FirstOrDefault();
		}



		internal bool IsTypedHandler { get; set; }

		/// <summary>
		/// Set only on the typed handler by `TypedHandler`'s setter; assigning a non-null owner
		/// also flips `IsTypedHandler` to true.
		/// </summary>
		internal BaseControlHandler Owner
		{
			get { return IsTypedHandler ? _friend : null; }
			set
			{
				if (Owner == value)
					return;
				_friend = value;
				if (_friend != null) IsTypedHandler = true;
			}
		}

		/// <summary>
		/// Assigning a handler marks this one as the owner and links the new handler back to it, so
		/// both sides see each other.
		/// </summary>
		[Obfuscation(Feature = "default", Exclude = true)]
		internal BaseControlHandler TypedHandler
		{
			get { return IsTypedHandler ? null : _friend; }
			set
			{
				if (TypedHandler == value)
					return;
				_friend = value;
				if (value != null)
				{
					IsTypedHandler = false;
					value.Owner = this;
				}
			}
		}

		object _control;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obfuscation(Feature = "default", Exclude = true)]
		internal object Control
		{
			// A typed handler has no control of its own and always answers with its owner's
			// control.
			get { return Owner != null ? Owner.Control : _control; }
			set
			{
				// Only the owner accepts a control; the typed handler gets it indirectly through
				// `Owner`.
				if (IsTypedHandler)
					throw new InvalidOperationException();
				if (_control == value)
					return;

				// Tears down both attachments and the old typed handler before switching controls,
				// so no column or source subscriptions survive on the previous control.
				_srcAttachment.Dispose();
				_ctlAttachment.Dispose();

				if (TypedHandler != null)
					TypedHandler.Dispose();
				Source = null;
				// Clearing the remembered source object lets a later `TakeSourceFrom` with the
				// same object attach again instead of returning false as unchanged.
				_sourceSource = null;
				_control = value;
				// While initializing, or when `EndInit` has already posted a reattach, attaching
				// is left to that deferred call.
				if (!IsDesignTime && !IsInitializing && !_reattachIsScheduled)
					ReattachToControl();
			}
		}

		/// <summary>
		/// Runs on the typed handler: applies current settings, then subscribes to the control's
		/// column collection if it raises change notifications; disposing the result unsubscribes.
		/// </summary>
		[Obfuscation(Feature = "default", Exclude = true)]
		internal virtual IDisposable AttachToControl()
		{
			if (Control == null)
				return Disposable.Empty;
			Apply();
			var columns = GetColumns(Control);
			if (columns == null)
				return Disposable.Empty;
			var observableColumns = columns as INotifyCollectionChanged;
			if (observableColumns != null)
				observableColumns.CollectionChanged += OnColumnCollectionChanged;
			return AsDisposable(() =>
			{
				if (observableColumns != null)
					observableColumns.CollectionChanged -= OnColumnCollectionChanged;
			});
		}

		/// <summary>
		/// Walks from the control's own type up through its base types and creates a handler for
		/// the most derived registered one. For example, a control derived from a registered grid
		/// type gets the grid's handler; with no match, no typed handler is made and an empty
		/// attachment is returned.
		/// </summary>
		internal IDisposable BaseAttachToControl()
		{
			for (var t = _control.GetType(); t != null; t = t.BaseType)
			{
				var handlerType = RequestControlHandlerType(t.FullName);
				if (handlerType != null)
				{
					TypedHandler = handlerType.CreateInstance<BaseControlHandler>();
					return TypedHandler.AttachToControl();
				}
			}
			return Disposable.Empty;
		}

        /// <summary>
        /// Disposes any prior control attachment before creating a new one, so repeated reattaches
        /// never stack column subscriptions.
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal void ReattachToControl()
        {
            _ctlAttachment.Dispose();
            if (_control != null)
                _ctlAttachment = BaseAttachToControl();
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal virtual IC1DataSource GetDataSource()
        {
            return this.Owner?.GetDataSource();
        }

        internal IC1DataSource CurrentDataSource { get; private set; }

        /// <summary>
        /// The typed handler defers to its owner, so `CurrentDataSource` is only set on the owner.
        /// Throws when no data source is found or it has no client scope yet.
        /// </summary>
        void UpdateCurrentDataSource()
        {
            if (Owner != null)
            {
                Owner.UpdateCurrentDataSource();
                return;
            }

            var ds = GetDataSource();
            if (ds == null)
                throw new InvalidOperationException(EMData.ControlHandler_NoDataSource);
            if (ds.ClientScope == null)
                throw new InvalidOperationException(EMData.ControlHandler_DataSourceIsNotInitialized);

            CurrentDataSource = ds;
        }

        IControlHandlerSource _source;

        [Obfuscation(Feature = "default", Exclude = true)]
		internal IControlHandlerSource Source
        {
            get { return Owner != null ? Owner.Source : _source; }
			// The previous source attachment is released before replacing the source; a null value
			// detaches without applying.
			private set
			{
			    _srcAttachment.Dispose();
			    _source = value;
			    if (value != null)
			    {
			        _srcAttachment = AttachToSource();
			        Apply();
			    }
			}
		}

		/// <summary>
		/// May throw from `UpdateCurrentDataSource`. Virtual mode is enabled only when a typed
		/// handler supports it, `VirtualMode` is on and the source's virtual mode is `Managed`.
		/// </summary>
		internal virtual IDisposable AttachToSource()
		{
			UpdateCurrentDataSource();

			IDisposable result = null;
			var clientViewSource = Source as ClientViewSource;
			if (clientViewSource != null && this.SupportsVirtualMode && this.VirtualModeInternal && clientViewSource.VirtualMode == VirtualModeKind.Managed)
				result = Disposable.Concat(result, this.EnableVirtualMode());
			return Disposable.Concat(result, Source.AttachControlHandler(Control, this));
		}

        object _sourceSource;

        /// <summary>
        /// Returns true only when the owner's source actually changed. Passing null clears the
        /// source without checking for a data source.
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal bool TakeSourceFrom(object sourceSource)
        {
            if (Owner != null)
                return Owner.TakeSourceFrom(sourceSource);

            if (IsTypedHandler || _sourceSource == sourceSource)
                return false;

            if (sourceSource != null)
            {
                UpdateCurrentDataSource();
            }

            _sourceSource = sourceSource;
            Source = GetSourceFrom(sourceSource);
            return true;
        }

        /// <summary>
        /// Converts the given object into a handler source. For example, an `IListSource` whose
        /// list is an `IBindingList` becomes a `BindingListCollectionView` and then a
        /// `CollectionViewSource`; an object that never becomes an `ICollectionView` yields null,
        /// leaving no source.
        /// </summary>
        private IControlHandlerSource GetSourceFrom(object sourceSource)
        {
            if (sourceSource == null)
                return null;

            if (sourceSource is ClientCollectionView)
                return ((ClientCollectionView)sourceSource).Owner;

            if (sourceSource is IControlHandlerSource)
                return (IControlHandlerSource)sourceSource;

            if (sourceSource is ICollectionViewFactory)
                sourceSource = ((ICollectionViewFactory)sourceSource).CreateView();

            if (!(sourceSource is ICollectionView))
            {
                if (sourceSource is IListSource)
                    sourceSource = ((IListSource)sourceSource).GetList();
                if (sourceSource is IBindingList)
                    sourceSource = new System.Windows.Data.BindingListCollectionView((IBindingList)sourceSource);
            }

            if (sourceSource is ICollectionView)
                return new CollectionViewSource((ICollectionView)sourceSource, this.CurrentDataSource);

            return null;
        }

		void IDisposable.Dispose()
		{
			Dispose();
		}

		/// <summary>
		/// The owner disposes its typed handler and clears `Control`, which also drops the source;
		/// a typed handler only releases its own attachments.
		/// </summary>
		internal virtual void Dispose()
		{
			if (!IsTypedHandler)
			{
				if (TypedHandler != null)
					TypedHandler.Dispose();
				Control = null;
			}

			_srcAttachment.Dispose();
			_ctlAttachment.Dispose();
		}

		/// <summary>
		/// Nothing happens without a source or at design time. On the owner the call forwards to
		/// the typed handler, and only the typed handler patches lookup columns.
		/// </summary>
		public virtual void Apply()
		{
			if (Source == null || IsDesignTime)
				return;

			if (TypedHandler != null)
			{
				TypedHandler.Apply();
				return;
			}

			if (!IsTypedHandler)
				return;

	        if (AutoLookupInternal)
	        {
	            var columns = this.GetColumns(Control);
	            if (columns != null)
	                this.ApplyToLookupColumns(columns);
	        }
		}

        [DefaultValue(false)]
        [NotifyParentProperty(true)]
        [Description("Gets or sets a value indicating whether data grid columns bound to navigation (foreign key, lookup) properties must be converted to combo box columns.")]
        public bool AutoLookup
        {
            get { return (bool)GetValue(AutoLookupProperty); }
            set { SetValue(AutoLookupProperty, value); }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal bool AutoLookupInternal
        {
            get { return Owner != null ? Owner.AutoLookup : this.AutoLookup; }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal LookupInfo GetLookupInfo(string propertyName)
        {
            return Source.GetLookupInfo(propertyName);
        }

        /// <summary>
        /// Returns the lookup info at once, but the callback may run later: if the items are not
        /// loaded yet, it is bound to run after `Load` completes. Returns null and never calls back
        /// when the property has no lookup.
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal LookupInfo GetLookupInfo(string propertyName, Action<IDictionary> callback)
        {
            var lookupInfo = GetLookupInfo(propertyName);

            if (lookupInfo == null)
                return null ;

            if (lookupInfo.ItemsSource.IsLoaded)
                callback(lookupInfo.FillDataMap());
            else
            {
                lookupInfo.ItemsSource.Bind(a => callback(lookupInfo.FillDataMap()));
                lookupInfo.ItemsSource.Load();
            }
            return lookupInfo;
        }

        /// <summary>
        /// Reads a `Columns` member dynamically, and only when this handler's assembly name has the
        /// prefix checked here; otherwise null, which leaves the control's columns unhooked.
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal virtual object GetColumns(object control)
        {
            return GetType().Assembly.FullName.StartsWith("C1") ? ((dynamic)control).Columns : null;
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal virtual bool ApplyToLookupColumn(object columns, int index)
        {
            return false;
        }

        /// <summary>
        /// Repeats passes over the column indexes, removing the first index that gets patched and
        /// restarting, until a full pass patches nothing. With three columns where only index 1
        /// patches, the second pass runs over [0, 2] and ends the loop.
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal virtual void ApplyToLookupColumns(object columns)
        {
            // A counter rather than a flag, so nested or posted patches keep suppressing the
            // handler's own collection-change events until all of them finish.
            ChangingColumns++;
            try
            {
                var indexes = Enumerable.Range(0, (int)((dynamic)columns).Count).ToList();
                bool patched = true;
                while (patched)
                {
                    patched = false;
                    foreach (int index in indexes)
                    {
                        if (ApplyToLookupColumn(columns, index))
                        {
                            patched = true;
                            indexes.Remove(index);
                            break;
                        }
                    }
                }
            }
            finally
            {
                ChangingColumns--;
            }
        }

        private void OnColumnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Ignores changes made by the handler itself, and any change while lookups are off or
            // no source is attached.
            if (!AutoLookupInternal || ChangingColumns > 0 || Source == null)
                return;

            dynamic columns = sender;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    OnColumnInserted(e.NewStartingIndex, columns);
                    return;
                // A reset may replace every column, so all of them are processed again; Remove and
                // Move need no patching.
                case NotifyCollectionChangedAction.Reset:
                    ApplyToLookupColumns(columns);
                    break;
            }
        }

        /// <summary>
        /// Captures the column object now and patches it later through `_synced`, so the insertion
        /// can finish first.
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal virtual void OnColumnInserted(int index, object columns)
        {
            dynamic column = ((dynamic)columns)[index];
            _synced.Post(() =>
            {
                // Finds the column again because indexes may have shifted before the posted action
                // ran; a column that has since been removed is skipped.
                index = ((dynamic)columns).IndexOf(column);
                if (index < 0)
                    return;
                ChangingColumns++;
                try
                {
                    this.ApplyToLookupColumn(columns, index);
                }
                finally
                {
                    ChangingColumns--;
                }
            }, false);
        }

        [Description("Gets or sets a value indicating whether virtual mode specified in a ClientViewSource is managed by this control.")]
        [DefaultValue(false)]
        [NotifyParentProperty(true)]
        public bool VirtualMode
        {
            get { return (bool)GetValue(VirtualModeProperty); }
            set { SetValue(VirtualModeProperty, value); }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal bool VirtualModeInternal
        {
            get { return Owner != null ? Owner.VirtualMode : this.VirtualMode; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool SupportsVirtualMode
        {
            get { return TypedHandler != null && TypedHandler.SupportsVirtualMode; }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal virtual IDisposable EnableVirtualMode()
        {
            return Disposable.Empty;
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal virtual bool GetVisibleRows(out int first, out int count)
        {
            first = count = -1;
            return false;
        }

        /// <summary>
        /// Loads a window around the rows shown on screen. With PageSize 20 and visible rows
        /// first=100, count=10: the window is max(20,10)+4=24 rows, centered to start at
        /// 100-(24-10)/2=93. A positive prefetch direction doubles this to 48 rows (93–140). A
        /// negative one moves the start back by 24 to 69 and keeps the end, loading 48 rows
        /// (69–116).
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal void LoadVisibleRows(int prefetchDirection = 0)
        {
            var src = Source as ClientViewSource;
            int first, count;
            if (VirtualModeInternal && src != null && src.VirtualMode == VirtualModeKind.Managed && src.IsDataLoaded && this.GetVisibleRows(out first, out count))
            {
                var renewal = Math.Max(src.PageSize, count) + 4;
                first = Math.Max(0, first - (renewal - count) / 2);
                count = renewal;
                if (prefetchDirection > 0)
                {
                    count *= 2;
                }
                else if (prefetchDirection < 0)
                {
                    var last = first;
                    first = Math.Max(0, first - count);
                    count += last - first;
                }
                src.LoadRange(first, count);
            }
        }

        /// <summary>
        /// While the returned object is alive, rows currently on screen are marked in use whenever
        /// the source releases items. The cast throws when the source is not a `ClientViewSource`.
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal IDisposable WireItemsReleasing()
        {
            var src = (ClientViewSource)Source;
            var onItemsReleasing = new Action<C1.Data.DataSource.Loaders.ItemsReleasingEventArgs>(e =>
            {
                int first, count;
                if (GetVisibleRows(out first, out count))
                {
                    e.MarkRangeAsInUse(first, count);
                }
            });
            src.ItemsReleasing += onItemsReleasing;
            return AsDisposable(() => src.ItemsReleasing -= onItemsReleasing);
        }

		[Obfuscation(Feature = "default", Exclude = true)]
		internal static bool IsDesignTime { get { return DesignTime.IsInDesignMode; } }

		[Obfuscation(Feature = "default", Exclude = true)]
		internal static IDisposable AsDisposable(Action dispose)
		{
			return Disposable.Create(dispose);
		}

		bool IsInitializing { get { return _initializing > 0; } }
		/// <summary>
		/// Depth of nested `BeginInit` calls; a handler counts as initializing while this is above
		/// zero.
		/// </summary>
		int _initializing;

	    void ISupportInitialize.BeginInit()
	    {
	        _initializing++;
	    }

	    /// <summary>
	    /// Throws on an `EndInit` without a matching `BeginInit`. When the outermost `EndInit` runs
	    /// outside design time, a reattach is posted rather than run at once.
	    /// </summary>
	    void ISupportInitialize.EndInit()
	    {
	        if (_initializing <= 0)
				throw new InvalidOperationException();
	        _initializing--;
			if (!IsInitializing && !IsDesignTime)
			{
                // Set before posting so that a `Control` assignment in the meantime does not
                // attach immediately and then again when the posted reattach runs.
                _reattachIsScheduled = true;
                _synced.Post(() => { _reattachIsScheduled = false; ReattachToControl(); }, false);
			}
	    }

	    private bool _reattachIsScheduled;

        internal int ChangingColumns;

        public static readonly DependencyProperty AutoLookupProperty = DependencyProperty.Register("AutoLookup", typeof(bool), typeof(BaseControlHandler));

        public static readonly DependencyProperty VirtualModeProperty = DependencyProperty.Register("VirtualMode", typeof(bool), typeof(BaseControlHandler));

        /// <summary>
        /// Wraps a plain `ICollectionView` as a handler source, taking the client scope from the
        /// data source current when the wrapper was created.
        /// </summary>
        [Obfuscation(Feature = "default", Exclude = true)]
        internal class CollectionViewSource : IControlHandlerSource
        {
            private IC1DataSource _dataSource;

            [Obfuscation(Feature = "default", Exclude = true)]
            internal readonly ICollectionView _view;

            public CollectionViewSource(ICollectionView view, IC1DataSource dataSource)
            {
                _view = view;
                _dataSource = dataSource;
            }

            /// <summary>
            /// Tries the view's declared item type, then the view's sequence element type, then the
            /// runtime type of its first item; an empty untyped view gives null.
            /// </summary>
            [Obfuscation(Feature = "default", Exclude = true)]
            internal Type GetItemType()
            {
                var view = _view as View;
                if (view != null)
                    return view.ItemType;
                var type = _view.GetType().GetSequenceElementType();
                if (type == null)
                    type = _view.Cast<object>().Select(x => x.GetType()).FirstOrDefault();
                return type;
            }

            /// <summary>
            /// Prefers entity metadata when the item type maps to an entity that has the property.
            /// Otherwise it looks in the view's `ITypedList` descriptors, then in the item type's
            /// descriptors, and returns null if the property is still not found.
            /// </summary>
            public LookupInfo GetLookupInfo(string propertyName)
            {
                var scope = Scope;
                var itemType = GetItemType();
                var entityType = scope.ClientCache.Database.GetEntityType(itemType);
                if (entityType != null && entityType.Properties[propertyName] != null)
                    return LookupInfo.GetFrom(scope, entityType.ClrType, propertyName);

                PropertyDescriptor property = null;
                var typedList = _view as ITypedList;
                if (typedList != null)
                    property = typedList.GetItemProperties(null)[propertyName];
                if (property == null)
                    property = TypeDescriptor.GetProperties(itemType)[propertyName];
                if (property == null)
                    return null;
                return LookupInfo.GetFrom(scope, property.PropertyType);
            }

            /// <summary>
            /// A plain collection view needs no attachment of its own, so the returned object has
            /// nothing to undo.
            /// </summary>
            public IDisposable AttachControlHandler(object control, BaseControlHandler handler)
            {
                return Disposable.Empty;
            }

            public ICollectionView View
            {
                get { return _view; }
            }

            public ClientScope Scope
            {
                get { return _dataSource.ClientScope; }
            }
        }
	}
}
