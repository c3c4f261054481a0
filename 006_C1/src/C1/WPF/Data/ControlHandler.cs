/*
 * Connects a WPF control to an Entities.C1DataSource through the attached Handler property, which
 * sets the handler's HostControl to the control it is placed on. GetDataSource takes the data
 * source from the DataSource property first. Failing that, it uses the view held in the control's
 * ItemsSource, and then the ItemsSource binding. AttachToControl watches ItemsSource and passes
 * each new value to TakeSourceFrom. EnableVirtualMode finds the vertical scroll bar and keeps it
 * in _verticalScrollBar for GetVisibleRows. It reloads visible rows on scrolling, thumb dragging,
 * item release and resizing. The row range itself comes from TypedControlHandler.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using C1.Data.DataSource;
using C1.LiveLinq;
using C1.LiveLinq.Utils;
using C1.LiveLinq.Listeners;
using C1.Data.Util;

namespace C1.WPF.Data
{
    public class ControlHandler : BaseControlHandler
	{
		/// <summary>
		/// Registers DataSourceProperty with its change callback, then maps three control type
		/// names to handler types; the standard DataGrid entry takes its name from
		/// DataGridHandler.DataGridTypeName.
		/// </summary>
		static ControlHandler()
        {
            DataSourceProperty = DependencyProperty.Register("DataSource",
                typeof(Entities.C1DataSource),
                typeof(ControlHandler),
                new PropertyMetadata(OnDataSourceChanged));

            RegisterControlHandlerType("C1.WPF.DataGrid.C1DataGrid", typeof(ComboLookupHandler));
            RegisterControlHandlerType("C1.WPF.FlexGrid.C1FlexGrid", typeof(FlexGridLookupHandler));
            RegisterControlHandlerType(DataGridHandler.DataGridTypeName, typeof(DataGridHandler));
        }

        /// <summary>
        /// Identifies the <see cref="DataSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// Identifies the Handler attached property, which links a handler to the control it is
        /// set on.
        /// </summary>
        public static readonly DependencyProperty HandlerProperty = DependencyProperty.RegisterAttached("Handler",
            typeof(ControlHandler), typeof(ControlHandler), new PropertyMetadata(OnHandlerChanged));

        /// <summary>
        /// Standard attached-property accessor; the metadata gives no default, so this returns null
        /// when no handler is set on the control.
        /// </summary>
        public static ControlHandler GetHandler(DependencyObject control)
        {
            return (ControlHandler)control.GetValue(HandlerProperty);
        }

        public static void SetHandler(DependencyObject control, ControlHandler value)
        {
            control.SetValue(HandlerProperty, value);
        }

        /// <summary>
        /// The previous handler loses its control before the new one receives it, so one handler
        /// object moved between controls ends up pointing at the new control. A DependencyObject
        /// that is not a Control gives the new handler a null HostControl.
        /// </summary>
        private static void OnHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldHandler = e.OldValue as ControlHandler;
            if (oldHandler != null)
                oldHandler.HostControl = null;
            var newHandler = e.NewValue as ControlHandler;
            if (newHandler != null)
                newHandler.HostControl = d as Control;
        }

        /// <summary>
        /// Gets or sets control bound to data source.
        /// </summary>
        internal Control HostControl
        {
            // Null when the base control is not a WPF Control.
            get { return base.Control as Control; }
            set { base.Control = value; }
        }

        /// <summary>
        /// Gets or sets the handler for a bound control.
        /// </summary>
        internal ControlHandler TypedControlHandler
        {
            get { return base.TypedHandler as ControlHandler; }
            set { base.TypedHandler = value; }
        }

        /// <summary>
        /// Gets or sets a data source which is bound to the System.Windows.Controls.DataGrid control (BaseControlHandler.Control property).
        /// </summary>
        /// <remarks>
        /// Without setting this property the data source object in the binding expression will be user as the data source.
        /// </remarks>
        public Entities.C1DataSource DataSource
        {
            get { return (Entities.C1DataSource)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Outside design time, a new DataSource value makes the handler call ReattachToControl, so
        /// the attachment is rebuilt against the new source.
        /// </summary>
        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var handler = d as ControlHandler;
            if (handler != null && !IsDesignTime)
                handler.ReattachToControl();
        }

        /// <summary>
        /// Resolution order is the explicit DataSource, then the DataSourceOwner of a
        /// ClientCollectionView in ItemsSource, then the binding's DataItem if it is an
        /// IC1DataSource. Returns null when none applies or there is no HostControl.
        /// </summary>
        internal override IC1DataSource GetDataSource()
        {
            if (DataSource != null)
                return DataSource;

            if (HostControl != null)
            {
                // v3 suuport: extract C1DataSource from Control.ItemsSource
                var view = HostControl.GetType().GetProperty("ItemsSource") != null ? ((dynamic)HostControl).ItemsSource as ClientCollectionView : null;
                if (view != null)
                {
                    var ds = view.Owner.DataSourceOwner;
                    if (ds != null)
                        return ds;
                }

                // alternative: extract C1DataSource from the control binding
                try
                {
                    FieldInfo field = null;
                    // Walks up the base types because the public static ItemsSourceProperty field
                    // may be declared on a base class, and GetField without FlattenHierarchy does
                    // not return inherited static fields.
                    for (var type = HostControl.GetType(); type != null; type = type.BaseType)
                    {
                        field = type.GetField("ItemsSourceProperty", BindingFlags.Static | BindingFlags.Public);
                        if (field != null)
                            break;
                    }
                    if (field != null)
                    {
                        var prop = (DependencyProperty)field.GetValue(null);
                        var binding = BindingOperations.GetBindingExpression(HostControl, prop);
                        if (binding != null)
                            return binding.DataItem as IC1DataSource;
                    }
                }
                catch
                {
                    /* lookup failed */
                }
            }

            return null;
        }

        internal override IDisposable AttachToControl()
        {
            var disposeSourceAttach = base.AttachToControl();

            var ctrl = HostControl;
            // Controls without an ItemsSource property return early with Disposable.Empty.
            if (ctrl == null || ctrl.GetType().GetProperty("ItemsSource") == null)
                return Disposable.Empty;

            // when binding changes from one view to another, update the data source
            object takenItemsSource = null;
            // takenItemsSource holds the last value passed to TakeSourceFrom, so repeated triggers
            // from Loaded, the binding observer or the first call do nothing while the value is
            // unchanged.
            var syncSourceUpdate = _synced.MakeSynced(() =>
            {
                object newItemsSource = ((dynamic)Control).ItemsSource;
                // The == on object compares references, so a different but equal collection still
                // counts as a change.
                if (newItemsSource == takenItemsSource) return;
                takenItemsSource = newItemsSource;
                TakeSourceFrom(newItemsSource);
            });
            RoutedEventHandler itemsSourceChangedByNested = (_, __) => syncSourceUpdate();
            // Loaded re-reads ItemsSource as well, in addition to the binding subscription below.
            ctrl.Loaded += itemsSourceChangedByNested;
            var unsubBinding = BindingObserver.Subscribe(ctrl, "ItemsSource", syncSourceUpdate);
            // Initial sync, so the current ItemsSource is taken without waiting for an event.
            syncSourceUpdate();

            // Disposal releases the base attachment, forgets the cached scroll bar and removes
            // both ItemsSource listeners.
            return AsDisposable(() =>
            {
                disposeSourceAttach.Dispose();
                _verticalScrollBar = null;
                ctrl.Loaded -= itemsSourceChangedByNested;
                unsubBinding.Dispose();
            });
        }

        /// <summary>
        /// Vertical scroll bar found by EnableVirtualMode; null until then and after
        /// AttachToControl's disposal.
        /// </summary>
        private ScrollBar _verticalScrollBar;

        internal virtual bool GetVisibleRows(ScrollBar scrollBar, out int first, out int count)
        {
            // Both outs stay -1 and false is returned when there is no TypedControlHandler.
            first = count = -1;
            return TypedControlHandler != null && TypedControlHandler.GetVisibleRows(scrollBar, out first, out count);
        }

        internal override bool GetVisibleRows(out int first, out int count)
        {
            // Passes the cached scroll bar, which is null before EnableVirtualMode has found one.
            return GetVisibleRows(_verticalScrollBar, out first, out count);
        }

        internal override IDisposable EnableVirtualMode()
        {
            var clientViewSource = Source as ClientViewSource;
            // Re-evaluated on every event, so switching VirtualModeInternal off or leaving Managed
            // mode stops loading without unhooking anything.
            Func<bool> virtualMode = () => VirtualModeInternal && clientViewSource.VirtualMode == VirtualModeKind.Managed;
            return FindScrollBar<ScrollBar>(HostControl, c => c.Orientation == Orientation.Vertical,
                sb =>
                {
                    _verticalScrollBar = sb;
                    // detect edge to release entities.
                    double oldValue = -1;
                    Action loadVisibleRows = () =>
                    {
                        if (!virtualMode()) return;

                        int delta = 0;
                        // CompareTo gives the direction: moving from 40 to 55 gives 1, from 55 to
                        // 40 gives -1, no move gives 0.
                        if (oldValue >= 0) delta = _verticalScrollBar.Value.CompareTo(oldValue);
                        oldValue = _verticalScrollBar.Value;
                        LoadVisibleRows(delta);
                    };

                    // First load with no direction, made as soon as the scroll bar is found.
                    LoadVisibleRows(0);

                    // support load data when mouse down scrollbar then draging.
                    Thumb dragThumb = null;
                    DragCompletedEventHandler dragCompleted = (o,e) =>
                    {
                        if (!virtualMode()) return;
                        loadVisibleRows();
                    };
                    Func<Thumb, bool> th = null;
                    // While the thumb is being dragged, value changes are skipped and
                    // DragCompleted loads once at the final position; otherwise every value change
                    // loads. The thumb is looked up on the first value change and cleared on
                    // Unloaded, so a later change searches again.
                    RoutedPropertyChangedEventHandler<double> valueChanged = (o, e) =>
                    {
                        if (!virtualMode()) return;
                        if (dragThumb == null) {
                            dragThumb = ControlUtil.FindDescedant<Thumb>(sb, th);
                            if (dragThumb != null) {
                                dragThumb.DragCompleted += dragCompleted;
                                dragThumb.Unloaded += (_, __) => dragThumb = null;
                            }
                        }
                        if ((dragThumb == null) || (!dragThumb.IsDragging))
                            loadVisibleRows();
                    };
                    sb.ValueChanged += valueChanged;

                    // Item release and control resize also trigger loads, and both hooks are
                    // undone together with the scroll bar handlers.
                    var watchItemsReleasing = WireItemsReleasing();
                    var watchControl = WireControlSizeChanged();
                    return AsDisposable(() =>
                    {
                        if(dragThumb != null) dragThumb.DragCompleted -= dragCompleted;
                        sb.ValueChanged -= valueChanged;
                        watchControl.Dispose();
                        watchItemsReleasing.Dispose();
                    });
                });
        }

        private IDisposable WireControlSizeChanged()
        {
            var ctrl = HostControl;
            if (ctrl == null) return C1.LiveLinq.Utils.Disposable.Empty;

            // A size change can alter how many rows fit, so it reloads with no direction.
            SizeChangedEventHandler ctrlSizeChanged = (_, __) => LoadVisibleRows(0);
            ctrl.SizeChanged += ctrlSizeChanged;
            return C1.LiveLinq.Utils.Disposable.Create(() => ctrl.SizeChanged -= ctrlSizeChanged);
        }

        /// <summary>
        /// Each Loaded event disposes the previous result before calling whenLoaded again. The
        /// handler stays attached until disposal, which unhooks it and releases the latest result.
        /// </summary>
        static IDisposable SubscribeLoaded(FrameworkElement fe, Func<IDisposable> whenLoaded)
        {
            // d always holds a disposable, never null, so the handler and the disposal can call
            // Dispose without a check.
            IDisposable d = C1.LiveLinq.Utils.Disposable.Empty;
            RoutedEventHandler loaded = null;
            loaded = (_, __) =>
            {
                d.Dispose();
                d = whenLoaded();
                d = d ?? C1.LiveLinq.Utils.Disposable.Empty;
            };
            fe.Loaded += loaded;
            return AsDisposable(() => { fe.Loaded -= loaded; d.Dispose(); });
        }

        static IDisposable FindScrollBar<T>(FrameworkElement fe, Func<T, bool> predicate, Func<T, IDisposable> attach)
            where T : DependencyObject
        {
            // A null predicate matches any T.
            if (predicate == null) predicate = _ => true;
            Func<IDisposable> enter = () => EnterDisposable<T>(fe, predicate, attach);
            // Attaches at once when a matching descendant already exists; when enter returns null,
            // the search is retried on every Loaded event.
            return enter() ?? SubscribeLoaded(fe, enter);
        }

        static IDisposable EnterDisposable<T>(FrameworkElement fe, Func<T, bool> predicate, Func<T, IDisposable> attach)
            where T : DependencyObject
        {
            var scrollBar = ControlUtil.FindDescedant<T>(fe, predicate);
            // Null signals no match, which makes FindScrollBar fall back to waiting for Loaded.
            if (scrollBar == null) return null;
            return attach(scrollBar);
        }
    }
}
