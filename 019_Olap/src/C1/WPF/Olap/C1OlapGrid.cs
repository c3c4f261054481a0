/*
 * Presents a C1OlapPanel's engine results as a read-only FlexGrid whose row and column headers are
 * merged and can be collapsed. Setting DataSource moves the Updating/Updated handlers to the new
 * panel. After each update the grid binds the engine's default view, and any later view change
 * sets a flag so the next arrange pass rebuilds the header rows and columns, the captions, the
 * subtotal styling and the merged-range dictionaries. GetMergedRange hands those dictionaries to
 * the grid as its merge manager. The collapse and expand methods read the same captions to find
 * each group, hide every row or column of it except the subtotals, and raise Collapsed or Expaned.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF.FlexGrid;
using C1.Olap;
using C1.WPF.Olap.Resources;
using C1.Util.Licensing;
using System.Reflection;
using System.Collections;
using System.Data;
using C1.WPF;
using System.Windows.Media.Imaging;

namespace C1.WPF.Olap
{
    /// <summary>
    /// Represents a <see cref="C1OlapPanel"/> shown in grid. 
    /// </summary>
    [LicenseProvider()]
    public partial class C1OlapGrid : C1FlexGrid, IMergeManager
    {
        // Cached collapse image resources
        private static BitmapImage _collapseImage;
        private static BitmapImage _expandImage;
        /// <summary>
        /// Set by HandleCollectionViewChanged and cleared by ArrangeOverride. Several view changes
        /// before one layout pass therefore cost only one rebuild of the merged ranges.
        /// </summary>
        private bool _requiresUpdateMergedRanges;
        /// <summary>
        /// Backing delegates for the Collapsed and Expaned events. The custom accessors update them
        /// without locks, and OnCollapsed/OnExpaned invoke them.
        /// </summary>
        private EventHandler<GroupCellEventArgs> _collapsedEvent;
        private EventHandler<GroupCellEventArgs> _expanedEvent;

        /// <summary>
        /// Registers DataSource and CollapsibleSubtotals here. ShowDetailOnRightClickProperty and
        /// SubtotalBackgroundProperty are registered by their own field initializers, which run
        /// before this body.
        /// </summary>
        static C1OlapGrid()
        {
            // The change callback receives the previous panel, so UpdateDataSource can detach its
            // handlers from it.
            DataSourceProperty = DependencyProperty.Register(
                nameof(DataSource),
                typeof(C1OlapPanel),
                typeof(C1OlapGrid),
                new PropertyMetadata(OnDataSourceChanged));
            // Defaults to true, so subtotal groups get toggle images in their headers unless it is
            // turned off.
            CollapsibleSubtotalsProperty = DependencyProperty.Register(
                nameof(CollapsibleSubtotals),
                typeof(bool),
                typeof(C1OlapGrid),
                new PropertyMetadata(true, OnCollapsibleSubtotalsChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1FlexGrid), new FrameworkPropertyMetadata(typeof(C1FlexGrid)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1OlapGrid"/> class.
        /// </summary>
        public C1OlapGrid()
        {
            InitializeGrid();
        }

        /// <summary>
        /// Initializes the grid.
        /// </summary>
        private void InitializeGrid()
        {
            // The images are static and shared by every grid, so only the first instance loads
            // them. Checking one field is enough because GetImage fills both fields together.
            if (_collapseImage == null)
            {
                _collapseImage = GetImage("collapsed");
                _expandImage = GetImage("expanded");
            }

            IsReadOnly = true;
            AllowDragging = AllowDragging.None;
            // The OLAP cell factory adds the collapse/expand images to group headers and applies
            // the value-field condition styles. HandleDataUpdating clears its caches.
            CellFactory = new OlapCellFactory();

            LicenseHelper.License(typeof(C1OlapGrid), this);
            // The grid is its own IMergeManager, so it asks GetMergedRange for merged header
            // ranges. Those ranges come from the dictionaries that UpdateMergedHeaderRanges fills.
            MergeManager = this;
            AllowFreezing = AllowFreezing.None;
            // set default template
            SetResourceReference(FrameworkElement.StyleProperty, typeof(C1FlexGrid));
        }

        private static BitmapImage GetImage(string name)
        {
            // Takes the simple assembly name, which is the text before the first comma of the full
            // name. For name "expanded" this gives a relative URI of the form
            // /{assembly};component/Resources/expanded.png.
            string assemblyName = Assembly.GetExecutingAssembly().FullName.Split(',')[0];
            name = string.Format("/{0};component/Resources/{1}.png", assemblyName, name);
            BitmapImage image = new BitmapImage();
            // CreateOptions is set before BeginInit/EndInit so that it applies when the bitmap
            // loads.
            image.CreateOptions = BitmapCreateOptions.None;
            image.BeginInit();
            image.UriSource = new Uri(name, UriKind.Relative);
            image.EndInit();
            return image;
        }

        #region Events - protected
        /// <summary>
        /// OnMouseRightButtonDown raised MouseRightButtonDown event
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // The base handler runs first. This override marks the event handled only if nothing
            // else already did, so detail mode never overrides a handler that consumed the press.
            base.OnMouseRightButtonDown(e);
            if (!e.Handled && ShowDetailOnRightClick)
            {
                // Avoid default context menu if ShowDetailOnRightClick is enabled
                e.Handled = true;
            }
        }

        /// <summary>
        /// OnMouseRigthButtonUp raised MouseRigthButtonUp event
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // The detail view opens on button up, and only when detail mode is on and the base
            // handling left the event unhandled.
            base.OnMouseRightButtonUp(e);
            if (!e.Handled && ShowDetailOnRightClick)
            {
                e.Handled = true;

                // Only data cells with valid indices qualify; headers and the corner cell are
                // ignored. The cell is selected before the detail popup opens for it.
                HitTestInfo hti = HitTest(e);
                if (hti.Row > -1 && hti.Column > -1 && hti.CellType == CellType.Cell)
                {
                    Select(hti.Row, hti.Column, false);
                    ShowDetail(hti.Row, hti.Column);
                }
            }
        }

        /// <summary>
        /// Resize the column width displaced
        /// </summary>
        /// <param name="e">CellRangeEventArgs instance containing the relative event data</param>
        protected override void OnResizedColumn(CellRangeEventArgs e)
        {
            // The width is truncated to int. UpdateMergedCells later reads valueField.Width back
            // as an int.
            int column = e.Column;
            int width = (int)e.Panel.Columns[column].ActualWidth;

            var engine = DataSource.OlapEngine;
            var serverDataTable = engine.OlapTable;

            // Resizing a corner column changes the width of the row field at that index. The index
            // check skips the single placeholder column that UpdateMergedHeaders adds when there
            // are no row fields.
            if (e.CellType == CellType.TopLeft)
            {
                //Resized row headers
                if (column < engine.RowFields.Count)
                    engine.RowFields[column].Width = width;
            }
            else
            {
                //Resized cells
                var dataColumn = serverDataTable.Columns[e.Column];
                // A column without an OLAP key, or a resize to zero width, leaves the engine
                // unchanged.
                var columnKey = engine.GetOlapKey(dataColumn);
                if (columnKey != null && width != 0)
                {
                    var valueField = engine.GetOlapKey(dataColumn).ValueField;
                    if (valueField == null) 
                        return;

                    // Every value field takes the new width, so the next UpdateMergedCells sizes
                    // all value columns alike. The loop below resizes only the columns of the
                    // field that was dragged.
                    foreach (var field in engine.ValueFields)
                        field.Width = width;

                    // Column changes are applied as one deferred batch. The loop pairs grid column
                    // c with OlapTable column c, so the two column counts must agree.
                    using (Columns.DeferNotifications())
                    {
                        for (int c = 0; c < Columns.Count; c++)
                        {
                            dataColumn = serverDataTable.Columns[c];
                            columnKey = engine.GetOlapKey(dataColumn);

                            if (columnKey != null && columnKey.ValueField.Equals(valueField))
                                Columns[c].Width = new GridLength(width);
                        }

                        // Header rows are autosized again after the widths change, with the same
                        // arguments HandleDataUpdated uses after a refresh.
                        AutoSizeFixedRows(0, this.ColumnHeaders.Rows.Count - 1, 4);
                    }
                }
            }
            base.OnResizedColumn(e);
        }

        /// <summary>
        /// Raises the <see cref="C1GridBase.SortedColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="C1.WPF.FlexGrid.CellRangeEventArgs"/> that contains the event data.</param>
        protected override void OnSortedColumn(C1.WPF.FlexGrid.CellRangeEventArgs e)
        {
            // Sorting reorders the rows. The merged header ranges depend on row positions, so they
            // are rebuilt before the base raises the event.
            UpdateMergedRanges();
            base.OnSortedColumn(e);
        }
        #endregion

        #region Properties and Dependency Props
        /// <summary>
        /// Gets or sets a value indicating whether the detail view should be displayed in 
        /// response to a right mouse click.
        /// </summary>
        /// <remarks>
        /// By default, right mouse clicks in the <see cref="C1OlapGrid"/> bring up a menu that 
        /// lets the user change the aggregation function for value totals (Sum, Average, Count, 
        /// Max, Min, Product, etc). Changing this property to true changes this behavior so that 
        /// right mouse clicks display the detail view.
        /// </remarks>
        [DefaultValue(true)]
        public bool ShowDetailOnRightClick
        {
            get { return (bool)GetValue(ShowDetailOnRightClickProperty); }
            set { SetValue(ShowDetailOnRightClickProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ShowDetailOnRightClick"/> dependency property.
        /// </summary>
        [DefaultValue(true)]
        public readonly static DependencyProperty ShowDetailOnRightClickProperty =
            DependencyProperty.Register(
                nameof(ShowDetailOnRightClick), typeof(bool), typeof(C1OlapGrid),
                new PropertyMetadata(true));

        /// <summary>
        /// Occurs after the grid's view has collapsed
        /// </summary>
        public event EventHandler<GroupCellEventArgs> Collapsed
        {
            // Adds a handler without a lock. It combines the new handler with the delegate it last
            // read, then swaps the result in only if the field still holds that delegate. If
            // another thread changed the field meanwhile, CompareExchange returns the newer value
            // and the loop retries with it.
            add
            {
                EventHandler<GroupCellEventArgs> oldEvent;
                EventHandler<GroupCellEventArgs> newEvent = _collapsedEvent;
                do
                {
                    oldEvent = newEvent;
                    EventHandler<GroupCellEventArgs> updated = (EventHandler<GroupCellEventArgs>)System.Delegate.Combine(oldEvent, value);
                    newEvent = System.Threading.Interlocked.CompareExchange(ref _collapsedEvent, updated, oldEvent);
                } while ((object)newEvent != (object)oldEvent);
            }

            // Remove uses the same compare-and-swap retry as add, with Delegate.Remove in place of
            // Combine.
            remove
            {
                EventHandler<GroupCellEventArgs> oldEvent;
                EventHandler<GroupCellEventArgs> newEvent = _collapsedEvent;
                do
                {
                    oldEvent = newEvent;
                    EventHandler<GroupCellEventArgs> updated = (EventHandler<GroupCellEventArgs>)System.Delegate.Remove(oldEvent, value);
                    newEvent = System.Threading.Interlocked.CompareExchange(ref _collapsedEvent, updated, oldEvent);
                } while ((object)newEvent != (object)oldEvent);
            }
        }
        /// <summary>
        /// Called by SetRowsVisible and SetColumnsVisible after they hide a group.
        /// </summary>
        private void OnCollapsed(GroupCellEventArgs e)
        {
            if (_collapsedEvent != null)
                _collapsedEvent(this, e);
        }

        /// <summary>
        /// Occurs after the grid's view has expaned
        /// </summary>
        public event EventHandler<GroupCellEventArgs> Expaned
        {
            // Same lock-free compare-and-swap pattern as the Collapsed accessors.
            add
            {
                EventHandler<GroupCellEventArgs> oldEvent;
                EventHandler<GroupCellEventArgs> newEvent = _expanedEvent;
                do
                {
                    oldEvent = newEvent;
                    EventHandler<GroupCellEventArgs> updated = (EventHandler<GroupCellEventArgs>)System.Delegate.Combine(oldEvent, value);
                    newEvent = System.Threading.Interlocked.CompareExchange(ref _expanedEvent, updated, oldEvent);
                } while ((object)newEvent != (object)oldEvent);
            }

            remove
            {
                EventHandler<GroupCellEventArgs> oldEvent;
                EventHandler<GroupCellEventArgs> newEvent = _expanedEvent;
                do
                {
                    oldEvent = newEvent;
                    EventHandler<GroupCellEventArgs> updated = (EventHandler<GroupCellEventArgs>)System.Delegate.Remove(oldEvent, value);
                    newEvent = System.Threading.Interlocked.CompareExchange(ref _expanedEvent, updated, oldEvent);
                } while ((object)newEvent != (object)oldEvent);
            }
        }
        /// <summary>
        /// Called by SetRowsVisible and SetColumnsVisible for each group they show, including the
        /// inner groups that their recursion restores.
        /// </summary>
        private void OnExpaned(GroupCellEventArgs e)
        {
            if (_expanedEvent != null)
                _expanedEvent(this, e);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the grid prevents users from adding new items.
        /// </summary>
        /// <remarks>
        /// The value of this property is always False for olap grid.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AllowAddNew
        {
            // Returns a constant false. Because this member hides the base member rather than
            // overriding it, callers holding a C1FlexGrid reference still reach the base property.
            get { return false; }
        }

        /// <summary>
        /// Gets a value that indicates where the new row template will be displayed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public NewRowPosition NewRowPosition
        {
            // Re-exposes the base value as read-only and hides it from the editor.
            get { return base.NewRowPosition; }
        }

        /// <summary>
        /// Gets ot sets or the <see cref="C1OlapPanel"/> to be displayed.
        /// </summary>
        public C1OlapPanel DataSource
        {
            get { return (C1OlapPanel)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="DataSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Static callback that forwards the previous panel, so the instance can unsubscribe from
        /// it before subscribing to the new one.
        /// </summary>
        private static void OnDataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1OlapGrid grid = sender as C1OlapGrid;
            C1OlapPanel olapPanel = (C1OlapPanel)args.OldValue;
            grid.UpdateDataSource(olapPanel);
        }

        /// <summary>
        /// Gets or sets the background of subtotal rows and columns.
        /// </summary>
        [DefaultValue(typeof(SolidColorBrush), "#ffdce6fa")]
        public Brush SubtotalBackground
        {
            get { return (Brush)GetValue(SubtotalBackgroundProperty); }
            set { SetValue(SubtotalBackgroundProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SubtotalBackground"/> dependency property.
        /// </summary>
        [DefaultValue(typeof(SolidColorBrush), "#ffdce6fa")]
        public static readonly DependencyProperty SubtotalBackgroundProperty =
            DependencyProperty.Register(
                nameof(SubtotalBackground), typeof(Brush), typeof(C1OlapGrid),
                new PropertyMetadata(
                    new SolidColorBrush(Color.FromArgb(0xff, 0xdc, 0xe6, 0xfa)),
                    OnSubtotalBackgroundChanged));
        /// <summary>
        /// Only forces a redraw. UpdateMergedCells assigns the subtotal brushes to rows and
        /// columns.
        /// </summary>
        private static void OnSubtotalBackgroundChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1OlapGrid grid = sender as C1OlapGrid;
            Brush oldValue = (Brush)args.OldValue;
            grid.UpdateSubtotalBackground(oldValue);
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is allowed to collapse and expand 
        /// subtotal rows/columns.
        /// </summary>
        [DefaultValue(true)]
        public bool CollapsibleSubtotals
        {
            get { return (bool)GetValue(CollapsibleSubtotalsProperty); }
            set { SetValue(CollapsibleSubtotalsProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CollapsibleSubtotals"/> dependency property.
        /// </summary>
        [DefaultValue(true)]
        public readonly static DependencyProperty CollapsibleSubtotalsProperty;

        private static void OnCollapsibleSubtotalsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1OlapGrid grid = sender as C1OlapGrid;
            bool oldValue = (bool)args.OldValue;
            grid.UpdateCollapsibleSubtotals(oldValue);
        }

        /// <summary>
        /// Merged header ranges kept as sets, with the value always true. UpdateMergedHeaderRanges
        /// rebuilds them and GetMergedRange searches them.
        /// </summary>
        private Dictionary<CellRange, bool> _mergedRowHeaders = new Dictionary<CellRange, bool>();
        private Dictionary<CellRange, bool> _mergedColumnHeaders = new Dictionary<CellRange, bool>();
        #endregion

        #region Methods
        /// <summary>
        /// Displays a popup window containing the fact table records corresponding to
        /// the grid cell at (<paramref name="row"/>, <paramref name="col"/>).
        /// </summary>
        /// <param name="row">Index of the row containing the cell to display.</param>
        /// <param name="col">Index of the column containing the cell to display.</param>
        public void ShowDetail(int row, int col)
        {
            // get data view slice
            DataRowView rowView = Rows[row].DataItem as DataRowView;
            // Returns without a popup while the engine is still loading.
            var engine = DataSource.OlapEngine;
            if (engine.loadingData)
                return;
            // The engine returns the source records behind the cell. The cell is identified by the
            // table row bound to grid row `row` and the OlapTable column at index col.
            IList details = engine.GetDetail(rowView.Row, engine.OlapTable.Columns[col]);

            // create grid to hold detail
            C1FlexGrid flex = new C1FlexGrid();
            flex.ItemsSource = details;
            flex.IsReadOnly = true;
            flex.SelectionMode = C1.WPF.FlexGrid.SelectionMode.CellRange;

            // rename columns to match field captions in the original grid
            foreach (var column in flex.Columns)
            {
                // Each detail column takes the caption of the engine field with the same name. If
                // that lookup fails, the exception is swallowed and the column keeps its generated
                // header.
                try
                {
                    var key = column.BoundPropertyName;
                    column.Header = engine.Fields[key].Caption;
                }
                catch
                {
                }
            }
    
            // show popup window with flex
            C1Window window = new C1Window()
            {
                FontFamily = FontFamily,
                FontSize = FontSize
            };
            // The title is the localized detail label, then the record count in n0 format (for
            // example 1,234 in en-US), then the localized items label.
            window.Header = string.Format("{0} {1:n0} {2}", C1.WPF.Olap.Resources.Resources.DetailView, flex.Rows.Count, C1.WPF.Olap.Resources.Resources.Items);
            window.Content = flex;
            window.Width = 600;
            window.Height = 400;
            window.CenterOnScreen();
            window.ModalBackground = UiHelpers.NeutralBrush;
            window.ShowModal();
        }

        /// <summary>
        /// Collapse all columns.
        /// </summary>
        public void CollapseAllCols()
        {
            // The four collapse/expand helpers pass the target visibility to ToggleAllColumns or
            // ToggleAllRows. Those methods do nothing unless collapsible subtotals apply.
            this.ToggleAllColumns(false);
        }

        /// <summary>
        /// Collapse all rows.
        /// </summary>
        public void CollapseAllRows()
        {
            this.ToggleAllRows(false);
        }

        /// <summary>
        /// Expand all columns.
        /// </summary>
        public void ExpandAllCols()
        {
            this.ToggleAllColumns(true);
        }

        /// <summary>
        /// Expand all rows.
        /// </summary>
        public void ExpandAllRows()
        {
            this.ToggleAllRows(true);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The newly created DataSource should be notify to UpdateView method when the data changed.
        /// The old DataSource should not be notify to UpdateView method when the data changed anymore.
        /// </summary>
        private void UpdateDataSource(C1OlapPanel oldDataSource)
        {
            // Detaching from the old panel first means a replaced panel can no longer trigger
            // refreshes of this grid.
            if (oldDataSource != null)
            {
                oldDataSource.Updating -= HandleDataUpdating;
                oldDataSource.Updated -= HandleDataUpdated;
            }
            if (DataSource != null)
            {
                DataSource.Updating += HandleDataUpdating;
                DataSource.Updated += HandleDataUpdated;
            }
        }

        private void UpdateCollapsibleSubtotals(bool oldValue)
        {
            // The cell factory reads CollapsibleSubtotals each time it builds a header cell, so
            // invalidating is enough to add or remove the toggle images.
            Invalidate();
        }

        private void UpdateSubtotalBackground(Brush oldValue)
        {
            Invalidate();
        }

        private void HandleDataUpdating(object sender, EventArgs e)
        {
            // The handler is detached before ItemsSource is cleared, so the view being dropped no
            // longer reaches HandleCollectionViewChanged. HandleDataUpdated attaches it to the new
            // view.
            if (CollectionView != null)
                CollectionView.CollectionChanged -= HandleCollectionViewChanged;
            ItemsSource = null;
            // The cached styles and the per-column statistics are keyed to the old OlapTable's
            // columns, so they are dropped before the engine rebuilds the table.
            if (CellFactory is OlapCellFactory)
            {
                ((OlapCellFactory)CellFactory).ClearStyleCache();
            }
        }

        private void HandleDataUpdated(object sender, EventArgs e)
        {
            // An empty view with no current item leaves the grid unbound instead of bound to an
            // empty view.
            if (DataSource.OlapEngine.OlapDefaultView.CurrentItem == null && DataSource.OlapEngine.OlapDefaultView.IsEmpty)
                this.ItemsSource = null;
            else
                ItemsSource = DataSource.OlapEngine.OlapDefaultView;
            // Subscribes to the view the grid now exposes, if there is one, so later view changes
            // reach HandleCollectionViewChanged.
            if (CollectionView != null)
                CollectionView.CollectionChanged += HandleCollectionViewChanged;
            // Sends a synthetic Reset with the grid as sender. That only schedules the
            // merged-range rebuild and skips the rebinding branch, which runs only for view
            // senders.
            HandleCollectionViewChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            AutoSizeFixedRows(0, this.ColumnHeaders.Rows.Count - 1, 4);
        }

        private void HandleCollectionViewChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The rebuild is deferred to ArrangeOverride, and InvalidateArrange ensures that pass
            // runs.
            _requiresUpdateMergedRanges = true;
            this.InvalidateArrange();

            // Non-reset changes raised by the view rebind ItemsSource, first to null and then to
            // the view, so the grid rebuilds its rows. A Reset, including the synthetic one from
            // HandleDataUpdated, does not rebind.
            if (sender is ICollectionView && e.Action != NotifyCollectionChangedAction.Reset)
            {
                this.ItemsSource = null;
                this.ItemsSource = sender as ICollectionView;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The rebuild runs before the base arrange, so this layout pass already uses the new
            // header rows, columns and merges. The flag is cleared afterwards.
            if (_requiresUpdateMergedRanges)
            {
                UpdateMergedRanges();
                _requiresUpdateMergedRanges = false;
            }
            return base.ArrangeOverride(finalSize);
        }

        private void UpdateMergedRanges()
        {
            // The order matters. Header rows and columns must exist before captions are written
            // into them, and the merged ranges are computed by comparing those captions.
            UpdateMergedHeaders();
            UpdateMergedCells();
            UpdateMergedHeaderRanges();
        }

        /// <summary>
        /// Update the merged headers.
        /// </summary>
        private void UpdateMergedHeaders()
        {
            var engine = DataSource.OlapEngine;
            var columnHeaders = ColumnHeaders;
            columnHeaders.Rows.Clear();
            // Creates one mergeable header row per column field, with at least one. A further
            // header row for value-field captions is added when several value fields meet column
            // fields. For example, 2 column fields and 3 value fields give 3 header rows, and 0
            // column fields give 1.
            for (int i = 0; i < Math.Max(engine.ColumnFields.Count, 1); i++)
                columnHeaders.Rows.Add(new C1.WPF.FlexGrid.Row() { AllowMerging = true });
            if (engine.ValueFields.Count > 1 && engine.ColumnFields.Count > 0)
                columnHeaders.Rows.Add(new C1.WPF.FlexGrid.Row());

            var rowHeaders = RowHeaders;
            rowHeaders.Columns.Clear();
            // Likewise creates one mergeable row-header column per row field, with at least one.
            for (int i = 0; i < Math.Max(engine.RowFields.Count, 1); i++)
                rowHeaders.Columns.Add(new C1.WPF.FlexGrid.Column() { AllowMerging = true });

            AllowMerging = AllowMerging.AllHeaders;

            //Clear Workspace
            for (var i = 0; i < TopLeftCells.Rows.Count; i++)
            {
                // Clears every corner cell so captions from an earlier layout do not remain.
                // UpdateMergedCells writes the row field captions back into the bottom corner row.
                for (var j = 0; j < TopLeftCells.Columns.Count; j++)
                {
                    TopLeftCells[i, j] = null;
                }
            }
        }

        private void UpdateMergedCells()
        {
            C1OlapEngine olapEngine = DataSource.OlapEngine;
            var serverTable = olapEngine.OlapTable;
            // Both maps mark the subtotal rows and columns of OlapTable; only their keys are
            // tested.
            var serverRowsFlag = olapEngine.GetSubtotalRows();
            var serverColumnsFlag = olapEngine.GetSubtotalColumns();

            // size row fields columns in grid
            for (int c = 0; c < olapEngine.RowFields.Count; c++)
            {
                // A negative row field width means no width was set, and the grid's default column
                // size is used instead.
                double width = olapEngine.RowFields[c].Width;
                if (width < 0)
                    width = Columns.DefaultSize;
                TopLeftCells.Columns[c].Width = new GridLength(width);
            }

            // Header and cell visibility are recomputed only while the engine is loading. With no
            // fields at all, every header is hidden. With only row fields, only row headers show.
            // With no row fields, only column headers show. Otherwise all headers show, and cells
            // are hidden when there are no value fields.
            if (olapEngine.loadingData)
            {
                if (olapEngine.ColumnFields.Count == 0 && olapEngine.RowFields.Count == 0 &&
                    olapEngine.ValueFields.Count == 0)
                {
                    HeadersVisibility = HeadersVisibility.None;
                }
                else if (olapEngine.ColumnFields.Count == 0 && olapEngine.ValueFields.Count == 0)
                {
                    HeadersVisibility = HeadersVisibility.Row;
                }
                else if (olapEngine.RowFields.Count == 0)
                {
                    HeadersVisibility = HeadersVisibility.Column;
                }
                else
                {
                    HeadersVisibility = HeadersVisibility.All;
                }
                if (olapEngine.ValueFields.Count == 0)
                {
                    Cells.Visibility = Visibility.Hidden;
                }
                else
                {
                    Cells.Visibility = Visibility.Visible;
                }
            }

            // populate headers from table columns
            for (int c = 0; c < serverTable.Columns.Count; c++)
            {
                // OlapTable column c is paired with grid column c by index.
                bool columnSubTotal = serverColumnsFlag.ContainsKey(serverTable.Columns[c]);
                C1OlapKey col = olapEngine.GetOlapKey(serverTable.Columns[c]);
                // A column without an OLAP key shows its table column name in every header row.
                if (col == null)
                {
                    for (int r = 0; r < ColumnHeaders.Rows.Count; r++)
                    {
                        ColumnHeaders[r, c] = serverTable.Columns[c].ColumnName;
                    }
                }
                else
                {
                    C1OlapField valueField = olapEngine.GetOlapKey(serverTable.Columns[c]).ValueField;
                    // Table columns beyond the grid's column count are skipped.
                    if (Columns.Count <= c)
                        continue;
                    var item = Columns[c];
                    if (valueField != null)
                    {
                        // set width
                        int width = valueField.Width;
                        // As with row fields, a negative value-field width falls back to the
                        // default column size.
                        if (width < 0)
                            width = (int)Columns.DefaultSize;
                        item.Width = new GridLength(width);

                        // DateTime and nullable DateTime values get an empty format string; all
                        // other types use the field's format.
                        item.Format = (valueField.Type == typeof(DateTime) || valueField.Type == typeof(DateTime?))
                                ? string.Empty : valueField.Format;
                    }

                    // set column headers
                    for (int r = 0; r < ColumnHeaders.Rows.Count; r++)
                    {
                        // Header row r shows the caption for level r of the column's key; see
                        // GetKeyCaption.
                        ColumnHeaders[r, c] = GetKeyCaption(col, r);
                    }
                    item.HeaderHorizontalAlignment = HorizontalAlignment.Center;

                    // style sub-total columns
                    if (columnSubTotal)
                    {
                        // Subtotal columns get bold cells and headers, with a shade whose opacity
                        // depends on the key's depth.
                        item.Background = GetSubtotalBrush(col);
                        item.FontWeight = FontWeights.Bold;
                        item.HeaderFontWeight = FontWeights.Bold;
                    }
                }
            }

            // populate headers from table rows
            for (int r = 0; r < serverTable.Rows.Count; r++)
            {
                // Indexes grid rows by OlapTable row index, so the row counts must match. The
                // captions come from the key of the DataRowView bound to each row.
                Row item = RowHeaders.Rows[r];
                DataRowView rowView = item.DataItem as DataRowView;
                bool rowSubTotal = serverRowsFlag.ContainsKey(rowView.Row);
                C1OlapKey row = olapEngine.GetOlapKey(rowView.Row);

                for (int c = 0; c < TopLeftCells.Columns.Count; c++)
                {
                    // Row-header column c shows level c of the row's key.
                    RowHeaders[r, c] = GetKeyCaption(row, c);
                }

                // style sub-total rows
                if (rowSubTotal)
                {
                    item.Background = GetSubtotalBrush(row);
                    item.FontWeight = FontWeights.Bold;
                    item.HeaderFontWeight = FontWeights.Bold;
                }
            }

            // bind row fields to corner cells
            if (TopLeftCells.Rows.Count > 0)
            {
                // Row field captions go into the bottom corner row, above the row-header columns
                // they name.
                int r = TopLeftCells.Rows.Count - 1;
                for (int c = 0; c < olapEngine.RowFields.Count; c++)
                {
                    TopLeftCells[r, c] = olapEngine.RowFields[c].GetCaption();
                }
            }
        }

        /// <summary>
        /// Chooses the caption for header level index. While index is within Values it returns the
        /// formatted key value. At index Fields.Count it returns the value field's caption.
        /// Otherwise it returns Total for a key with no values and Subtotal for a partial key. For
        /// example, with Fields.Count 2, Values.Length 1 and a value field, levels 0, 1 and 2 read
        /// the value, Subtotal and the value-field caption.
        /// </summary>
        private static string GetKeyCaption(C1OlapKey key, int index)
        {
            if (index < key.Values.Length)
                return key.GetFormattedValue(index);
            if (index == key.Fields.Count && key.ValueField != null)
                return key.ValueField.GetCaption();
            return key.Values.Length == 0 ? C1.WPF.Olap.Resources.Resources.Total : C1.WPF.Olap.Resources.Resources.Subtotal;
        }

        private Brush GetSubtotalBrush(C1OlapKey key)
        {
            // A solid brush is copied so each subtotal level can get its own opacity,
            // 1/(values+1): the grand total gets 1, a first-level subtotal 0.5 and a second-level
            // one about 0.33. SubtotalBackground itself is never changed. Other kinds of brush are
            // returned as they are.
            SolidColorBrush scb = SubtotalBackground as SolidColorBrush;
            if (scb != null)
            {
                scb = new SolidColorBrush(scb.Color);
                scb.Opacity = 1.0 / (key.Values.Length + 1.0);
                return scb;
            }
            return SubtotalBackground;
        }

        private void UpdateMergedHeaderRanges()
        {
            var engine = DataSource.OlapEngine;
            // get subtotal dictionaries
            var rows = engine.GetSubtotalRows();
            var cols = engine.GetSubtotalColumns();

            // get row headers taking subtotals into consideration
            _mergedRowHeaders.Clear();
            var panel = RowHeaders;
            for (int c = 0; c < panel.Columns.Count; c++)
            {
                for (int r = 0; r < panel.Rows.Count; r++)
                {
                    var dataRow = (Rows[r].DataItem as DataRowView).Row;
                    // For row headers, subtotal rows merge to the right, so their caption spans
                    // the remaining header columns. Other rows merge downward over equal captions,
                    // which forms the group blocks.
                    var cr = rows.ContainsKey(dataRow) ? MergeNormalColumnHeader(panel, r, c) : MergeColumnHeader(panel, r, c);
                    if (!cr.IsSingleCell)
                    {
                        _mergedRowHeaders.Add(cr, true);
                        // Jumps to the range's last row so rows already inside a block are not
                        // scanned again. For a rightward merge Row2 equals r, so nothing is
                        // skipped.
                        r = cr.Row2;
                    }
                }
            }

            // get column headers taking subtotals into consideration
            _mergedColumnHeaders.Clear();
            // With no table columns there are no column headers to merge.
            if (engine.OlapTable.Columns.Count == 0)
                return;
            panel = ColumnHeaders;
            for (int r = 0; r < panel.Rows.Count; r++)
            {
                for (int c = 0; c < panel.Columns.Count; c++)
                {
                    var dataColumn = engine.OlapTable.Columns[c];
                    var colSubTotal = cols.ContainsKey(dataColumn);
                    // For column headers with a single value field, a subtotal column merges
                    // downward over its repeated caption. In all other cases, cells merge to the
                    // right over equal captions.
                    var cr = colSubTotal && engine.ValueFields.Count == 1
                        ? MergeColumnHeader(panel, r, c)
                        : MergeNormalColumnHeader(panel, r, c);
                    if (cr.IsSingleCell && colSubTotal && engine.ValueFields.Count > 1)
                        cr = MergeNormalColumnHeader(panel, r, c);
                    if (!cr.IsSingleCell)
                    {
                        _mergedColumnHeaders.Add(cr, true);
                        // Continues scanning after the last merged column.
                        c = cr.Column2;
                    }
                }
            }
        }

        /// <summary>
        /// Extends downward from (r, c) while cells equal the starting value. object.Equals treats
        /// two nulls as equal, so empty cells merge too. For example, captions A, A, B in rows 0–2,
        /// starting at row 0, give rows 0–1.
        /// </summary>
        private static CellRange MergeColumnHeader(GridPanel panel, int r, int c)
        {
            var r2 = r;
            var c2 = c;
            var data = panel[r, c];

            // extend range to the bottom
            for (int i = r + 1; i < panel.Rows.Count; i++)
            {
                if (!object.Equals(data, panel[i, c]))
                    break;
                r2 = i;
            }

            return new CellRange(r, c, r2, c2);
        }

        /// <summary>
        /// Works like MergeColumnHeader but extends to the right along row r.
        /// </summary>
        private static CellRange MergeNormalColumnHeader(GridPanel panel, int r, int c)
        {
            var r2 = r;
            var c2 = c;
            var data = panel[r, c];

            // extend range to the right
            for (int i = c + 1; i < panel.Columns.Count; i++)
            {
                if (!object.Equals(data, panel[r, i]))
                    break;
                c2 = i;
            }

            return new CellRange(r, c, r2, c2);
        }

        /// <summary>
        /// Sorts the columns of a <see cref="C1FlexGrid"/> inclusive from start 
        /// (the first column in the view) exclusive end (the last column in the view) 
        /// using the specified <see cref="System.Collections.Generic.IComparer{T}"/>.
        /// </summary>
        /// <remarks>
        /// Note that <see cref="SortColumns"/> should be done after HandleCollectionViewChanged
        /// that is, UpdateMergedRanges should be done already because <see cref="GetMergedRange"/>
        /// should be done well.
        /// </remarks>
        /// <param name="compare">The System.Collections.Generic.IComparer`1 implementation.</param>
        public void SortColumns(IComparer<Column> compare)
        {
            // Copies, sorts and re-adds the columns. List.Sort is not stable, so equal columns may
            // swap places. Only the merged header ranges are rebuilt afterwards; the captions stay
            // as they were.
            var columns = new List<Column>();
            for (int c = 0; c < this.Columns.Count; c++)
            {
                columns.Add(Columns[c]);
            }
            columns.Sort(compare);
            Columns.Clear();
            for (int c = 0; c < columns.Count; c++)
            {
                Columns.Add(columns[c]);
            }
            UpdateMergedHeaderRanges();
        }

        /// <summary>
        /// Sorts the rows of a <see cref="C1FlexGrid"/> inclusive from start 
        /// (the first row in the view) exclusive end (the last row in the view) 
        /// using the specified <see cref="System.Collections.Generic.IComparer{T}"/>.
        /// </summary>
        /// <remarks>
        /// Note that <see cref="SortRows"/> should be done after HandleCollectionViewChanged
        /// that is, UpdateMergedRanges should be done already because <see cref="GetMergedRange"/>
        /// should be done well.
        /// </remarks>
        /// <param name="compare">The System.Collections.Generic.IComparer`1 implementation.</param>
        public void SortRows(IComparer<C1.WPF.FlexGrid.Row> compare)
        {
            // Same copy, sort and re-add for rows, again followed only by a rebuild of the merged
            // ranges.
            var rows = new List<C1.WPF.FlexGrid.Row>();
            for (int r = 0; r < Rows.Count; r++)
            {
                rows.Add(Rows[r]);
            }
            rows.Sort(compare);
            Rows.Clear();
            for (int r = 0; r < rows.Count; r++)
            {
                Rows.Add(rows[r]);
            }
            UpdateMergedHeaderRanges();
        }

        /// <summary>
        /// Checks whether any row in the range is hidden.
        /// </summary>
        internal bool HasHiddenRows(CellRange range)
        {
            // Checks both ends inclusively. The cell factory uses the result to pick the collapse
            // or expand image, and the click handler uses it to decide whether to expand.
            for (int r = range.Row; r <= range.Row2; r++)
            {
                if (!Rows[r].Visible)
                    return true;
            }
            return false;
        }

        private void ToggleRowExpanded(CellRange range, bool expand)
        {
            // with Ctrl pressed, toggle every group in the same header column
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                // With Ctrl pressed, walks the header column from row 0 one block at a time,
                // starting each step after the previous block's bottom row. The walk ends when
                // MergedRowRange returns CellRange.Empty past the last row.
                for (range = MergedRowRange(0, range.Column); range.IsValid; range = MergedRowRange(range.BottomRow + 1, range.Column))
                {
                    SetRowsVisible(range, expand);
                }
                return;
            }
            SetRowsVisible(range, expand);
        }

        private void SetRowsVisible(CellRange range, bool expand)
        {
            // A single-row range is not a group and is left unchanged. For example, collapsing the
            // group in rows 4–7 hides rows 4–6 and keeps row 7 visible.
            if (range.TopRow < range.BottomRow)
            {
                // the last row of the group holds the subtotal and stays visible
                for (int r = range.TopRow; r < range.BottomRow; r++)
                {
                    Rows[r].Visible = expand;
                }
                var args = new GroupCellEventArgs(range, CollapseExpandAction.Row);
                if (expand)
                    OnExpaned(args);
                else
                    OnCollapsed(args);

                // restore the inner groups when expanding
                if (expand && range.LeftColumn < RowHeaders.Columns.Count - 1)
                {
                    // Expanding also restores the blocks in the next header column within this
                    // group. The group's bottom row is saved first because range is reassigned to
                    // each inner block, and r then jumps past that block.
                    int bottom = range.BottomRow;
                    int col = range.LeftColumn + 1;
                    for (int r = range.TopRow; r <= bottom; r = range.BottomRow + 1)
                    {
                        range = MergedRowRange(r, col);
                        SetRowsVisible(range, expand);
                    }
                }
            }
        }

        private CellRange MergedRowRange(int row, int col)
        {
            // Past the last row, the empty range ends the callers' loops.
            if (row >= Rows.Count)
                return CellRange.Empty;
            // Grows the range up and down from row while the row-header caption in col stays
            // equal. The block is rebuilt from captions, not read from the merge dictionaries.
            var range = new CellRange(row, col);
            object data = RowHeaders[row, col];
            for (int r = row - 1; r >= 0; r--)
            {
                if (!object.Equals(data, RowHeaders[r, col]))
                    break;
                range.Row = r;
            }
            for (int r = row + 1; r < Rows.Count; r++)
            {
                if (!object.Equals(data, RowHeaders[r, col]))
                    break;
                range.Row2 = r;
            }
            return range;
        }

        /// <summary>
        /// Checks whether any column in the range is hidden.
        /// </summary>
        internal bool HasHiddenColumns(CellRange range)
        {
            for (int c = range.Column; c <= range.Column2; c++)
            {
                if (!Columns[c].Visible)
                    return true;
            }
            return false;
        }

        private void ToggleAllColumns(bool expand)
        {
            // Acts only when subtotals are collapsible, a panel is attached, there is more than
            // one column field and subtotal columns are shown. It then walks header rows 0 to
            // ColumnFields.Count − 2, visiting each row's blocks from left to right.
            if (CollapsibleSubtotals && DataSource != null &&
                DataSource.OlapEngine.ColumnFields.Count > 1 &&
                DataSource.OlapEngine.ShowTotalsColumns == ShowTotals.Subtotals)
            {
                for (int r = 0; r < DataSource.OlapEngine.ColumnFields.Count - 1; r++)
                {
                    for (var range = MergedColumnRange(r, 0); range.IsValid; range = MergedColumnRange(range.Row, range.RightColumn + 1))
                    {
                        SetColumnsVisible(range, expand);
                    }
                }
            }
        }

        private void ToggleAllRows(bool expand)
        {
            // Same conditions and the same walk for row-header columns, with blocks visited from
            // top to bottom.
            if (CollapsibleSubtotals && DataSource != null &&
                DataSource.OlapEngine.RowFields.Count > 1 &&
                DataSource.OlapEngine.ShowTotalsRows == ShowTotals.Subtotals)
            {
                for (int c = 0; c < DataSource.OlapEngine.RowFields.Count - 1; c++)
                {
                    for (var range = MergedRowRange(0, c); range.IsValid; range = MergedRowRange(range.BottomRow + 1, range.Column))
                    {
                        SetRowsVisible(range, expand);
                    }
                }
            }
        }

        private void ToggleColumnExpanded(CellRange range, bool expand)
        {
            // with Ctrl pressed, toggle every group in the same header row
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                // With Ctrl pressed, toggles every block in the same header row, from left to
                // right.
                for (range = MergedColumnRange(range.Row, 0); range.IsValid; range = MergedColumnRange(range.Row, range.RightColumn + 1))
                {
                    SetColumnsVisible(range, expand);
                }
                return;
            }
            SetColumnsVisible(range, expand);
        }

        private void SetColumnsVisible(CellRange range, bool expand)
        {
            // With n value fields, the last n columns of a block are its subtotal columns and stay
            // visible. For example, block 0–5 with 2 value fields hides columns 0–3 and keeps 4–5.
            if (range.LeftColumn < range.RightColumn)
            {
                var engine = DataSource.OlapEngine;

                // the last columns of the group hold the subtotals and stay visible
                int last = range.RightColumn - engine.ValueFields.Count;
                for (int c = range.LeftColumn; c <= last; c++)
                {
                    Columns[c].Visible = expand;
                }
                var args = new GroupCellEventArgs(range, CollapseExpandAction.Column);
                if (expand)
                    OnExpaned(args);
                else
                    OnCollapsed(args);

                // restore the inner groups when expanding
                if (expand && range.TopRow < ColumnHeaders.Rows.Count - 1)
                {
                    // As in SetRowsVisible, expanding recurses into the blocks of the next header
                    // row. The block's right column is saved first because range is reassigned to
                    // each inner block.
                    int right = range.RightColumn;
                    int row = range.TopRow + 1;
                    for (int c = range.LeftColumn; c <= right; c = range.RightColumn + 1)
                    {
                        range = MergedColumnRange(row, c);
                        SetColumnsVisible(range, expand);
                    }
                }
            }
        }

        private CellRange MergedColumnRange(int row, int col)
        {
            // Past the last column, the empty range ends the callers' loops.
            if (col >= Columns.Count)
                return CellRange.Empty;
            // Grows the range left and right along header row `row` while the captions match.
            var range = new CellRange(row, col);
            object data = ColumnHeaders[range.Row, range.Column];
            for (int c = col - 1; c >= 0; c--)
            {
                if (!object.Equals(data, ColumnHeaders[row, c]))
                    break;
                range.Column = c;
            }
            for (int c = col + 1; c < Columns.Count; c++)
            {
                if (!object.Equals(data, ColumnHeaders[row, c]))
                    break;
                range.Column2 = c;
            }
            return range;
        }

        /// <summary>
        /// Gets the merged range that contains the given cell range.
        /// </summary>
        /// <param name="grid">The grid that owns the cells.</param>
        /// <param name="cellType">The type of cell.</param>
        /// <param name="range">The range to look up.</param>
        /// <returns>The merged range containing <paramref name="range"/>, or <paramref name="range"/> itself.</returns>
        public CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange range)
        {
            // Only row and column headers have merged ranges. The stored ranges are searched in
            // order and the first one containing the request is returned. Any other cell type, or
            // a header cell in no stored range, is returned unchanged.
            var ranges = cellType == CellType.RowHeader ? _mergedRowHeaders
                : cellType == CellType.ColumnHeader ? _mergedColumnHeaders
                : null;
            if (ranges != null)
            {
                foreach (var cr in ranges.Keys)
                {
                    if (cr.Contains(range))
                        return cr;
                }
            }
            return range;
        }
        #endregion
    }
}
