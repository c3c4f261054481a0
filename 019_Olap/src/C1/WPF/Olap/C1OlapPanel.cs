using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.Olap;
using System.Windows.Media;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Globalization;
using C1.WPF.Olap.Resources;
using C1.Util.Licensing;

namespace C1.WPF.Olap
{
    /// <summary>
    /// Represents a panel that allows users to slice and dice data by dragging items.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Grid))]
    [TemplatePart(Name = CubeFieldsElementName, Type = typeof(C1TreeView))]
    [TemplatePart(Name = FieldsElementName, Type = typeof(ListBox))]
    [TemplatePart(Name = FilterElementName, Type = typeof(ListBox))]
    [TemplatePart(Name = RowsElementName, Type = typeof(ListBox))]
    [TemplatePart(Name = ColumnsElementName, Type = typeof(ListBox))]
    [TemplatePart(Name = ValuesElementName, Type = typeof(ListBox))]
    [TemplatePart(Name = CtxMenuElementName, Type = typeof(ContextMenu))]
    [TemplatePart(Name = CmdMoveUpElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdMoveDownElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdMoveToBegElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdMoveToEndElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdMoveToRowsElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdMoveToColsElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdMoveToValsElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdMoveToFilterElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdRemoveFieldElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdFieldSettingsElementName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CmdTopSeparatorElementName, Type = typeof(Separator))]
    [LicenseProvider()]
    public class C1OlapPanel : Control
    {
        private C1.Olap.C1OlapEngine _olapEngine = new C1OlapEngine();
        private C1DragDropManager _dragdropManager = new C1DragDropManager();

        #region ** template parts

        internal Grid _elementRoot;
        internal const string RootElementName = "Root";
        internal C1TreeView _elementCubeFields;
        internal const string CubeFieldsElementName = "CubeFields";
        internal ListBox _elementFields;
        internal const string FieldsElementName = "Fields";
        internal ListBox _elementFilter;
        internal const string FilterElementName = "Filter";
        internal ListBox _elementRows;
        internal const string RowsElementName = "Rows";
        internal ListBox _elementColumns;
        internal const string ColumnsElementName = "Columns";
        internal ListBox _elementValues;
        internal const string ValuesElementName = "Values";
        internal ContextMenu _elementCtxMenu;
        internal const string CtxMenuElementName = "CtxMenu";
        internal MenuItem _elementCmdMoveUp;
        internal const string CmdMoveUpElementName = "CmdMoveUp";
        internal MenuItem _elementCmdMoveDown;
        internal const string CmdMoveDownElementName = "CmdMoveDown";
        internal MenuItem _elementCmdMoveToBeg;
        internal const string CmdMoveToBegElementName = "CmdMoveToBeg";
        internal MenuItem _elementCmdMoveToEnd;
        internal const string CmdMoveToEndElementName = "CmdMoveToEnd";
        internal MenuItem _elementCmdMoveToRows;
        internal const string CmdMoveToRowsElementName = "CmdMoveToRows";
        internal MenuItem _elementCmdMoveToCols;
        internal const string CmdMoveToColsElementName = "CmdMoveToCols";
        internal MenuItem _elementCmdMoveToVals;
        internal const string CmdMoveToValsElementName = "CmdMoveToVals";
        internal MenuItem _elementCmdMoveToFilter;
        internal const string CmdMoveToFilterElementName = "CmdMoveToFilter";
        internal MenuItem _elementCmdRemoveField;
        internal const string CmdRemoveFieldElementName = "CmdRemoveField";
        internal MenuItem _elementCmdFieldSettings;
        internal const string CmdFieldSettingsElementName = "CmdFieldSettings";
        internal Separator _elementCmdTopSeparator;
        internal const string CmdTopSeparatorElementName = "CmdTopSeparator";

        #endregion

        #region DOM

        /// <summary>
        /// Identifies the <see cref="DataSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource",
            typeof(object),
            typeof(C1.WPF.Olap.C1OlapPanel),
            new PropertyMetadata(new PropertyChangedCallback(OnDataSourcePropertyChanged)));

        private static void OnDataSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1.WPF.Olap.C1OlapPanel;
            object oldValue = e.OldValue;            
            c.OnDataSourcePropertyChanged(oldValue);
        }
        /// <summary>
        /// Identifies the <see cref="ShowTotalsRows"/> dependency property.
        /// </summary>
        [System.ComponentModel.DefaultValue(ShowTotals.GrandTotals)]
        public static readonly DependencyProperty ShowTotalsRowsProperty =
            DependencyProperty.Register("ShowTotalsRows",
            typeof(ShowTotals),
            typeof(C1.WPF.Olap.C1OlapPanel),
            new PropertyMetadata(ShowTotals.GrandTotals, new PropertyChangedCallback(OnShowTotalsRowsPropertyChanged)));

        private static void OnShowTotalsRowsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1.WPF.Olap.C1OlapPanel;
            C1.Olap.ShowTotals oldValue = (C1.Olap.ShowTotals)e.OldValue;            
            c.OnShowTotalsRowsPropertyChanged(oldValue);
        }
        /// <summary>
        /// Identifies the <see cref="ShowTotalsColumns"/> dependency property.
        /// </summary>
        [System.ComponentModel.DefaultValue(ShowTotals.GrandTotals)]
        public static readonly DependencyProperty ShowTotalsColumnsProperty =
            DependencyProperty.Register("ShowTotalsColumns",
            typeof(ShowTotals),
            typeof(C1.WPF.Olap.C1OlapPanel),
            new PropertyMetadata(ShowTotals.GrandTotals, new PropertyChangedCallback(OnShowTotalsColumnsPropertyChanged)));

        private static void OnShowTotalsColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1.WPF.Olap.C1OlapPanel;
            C1.Olap.ShowTotals oldValue = (C1.Olap.ShowTotals)e.OldValue;            
            c.OnShowTotalsColumnsPropertyChanged(oldValue);
        }
        /// <summary>
        /// Identifies the <see cref="ShowZeros"/> dependency property.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public static readonly DependencyProperty ShowZerosProperty =
            DependencyProperty.Register("ShowZeros",
            typeof(bool),
            typeof(C1.WPF.Olap.C1OlapPanel),
            new PropertyMetadata(true, new PropertyChangedCallback(OnShowZerosPropertyChanged)));

        private static void OnShowZerosPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1.WPF.Olap.C1OlapPanel;
            bool oldValue = (bool)e.OldValue;            
            c.OnShowZerosPropertyChanged(oldValue);
        }

        #endregion

        #region ** initializing

        static C1OlapPanel()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1OlapPanel), new FrameworkPropertyMetadata(typeof(C1OlapPanel)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1OlapPanel"/> class.
        /// </summary>
        public C1OlapPanel()
        {
            AttachEngineEvents();
        }

        private void AttachEngineEvents()
        {
            _olapEngine.Updating += OlapEngine_Updating;
            _olapEngine.Updated += OlapEngine_Updated;
            _olapEngine.LoadedFields += OlapEngine_LoadedFields;
            // The license check runs in the constructor for each instance.
            LicenseHelper.License(typeof(C1OlapPanel), this);
            MouseRightButtonDown += Panel_MouseRightButtonDown;
            // The control is disabled while progress is reported and enabled again on Updated. An
            // update that never raises Updated leaves it disabled.
            this._olapEngine.UpdateProgressChanged += Engine_UpdateProgressChanged;
            this._olapEngine.Updated += Engine_Updated;
        }
        private void InitFields()
        {
            // The flat list and the cube tree show the same engine collection. Only one of them is
            // visible, depending on cube mode.
            _elementFields.ItemsSource = _olapEngine.Fields;
            _elementFilter.ItemsSource = _olapEngine.FilterFields;
            _elementRows.ItemsSource = _olapEngine.RowFields;
            _elementColumns.ItemsSource = _olapEngine.ColumnFields;
            _elementValues.ItemsSource = _olapEngine.ValueFields;
            _elementCubeFields.ItemsSource = _olapEngine.Fields;

            // One handler serves every menu item, and it works out the command from the event
            // source.
            foreach (object item in this._elementCtxMenu.Items)
                if (item is MenuItem)
                    (item as MenuItem).Click += _mnuFieldCommand_Click;

            // enable drag/drop for all fields sections
            foreach (ItemsControl ctl in new ItemsControl[] { _elementFields, _elementFilter, _elementRows, _elementColumns, _elementValues })
                _dragdropManager.RegisterDropTarget(ctl, true);
            _dragdropManager.RegisterDropTarget(_elementCubeFields, true);

            // handle drag/drop events
            _dragdropManager.DragLeave += _dragdropManager_DragLeave;
            _dragdropManager.DragEnter += _dragdropManager_DragEnter;
            _dragdropManager.DragDrop += _dragdropManager_DragDrop;
            // Auto-scroll is turned off for the drag.
            _dragdropManager.AutoScroll = false;

            // enable defer updates
            var chkDeferUpdates = GetTemplateChild("_chkDeferUpdates") as CheckBox;
            chkDeferUpdates.Click += _chkDeferUpdates_Click;
        }
        #endregion

        #region ** public

        /// <summary>
        /// Gets a reference to the underlying <see cref="System.Data.DataTable"/> that defines the current view.
        /// </summary>
        public DataTable OlapTable
        {
            get { return _olapEngine.OlapTable; }
        }

        /// <summary>
        /// Gets a reference to the underlying <see cref="C1.Olap.C1OlapEngine"/> that handles all <see cref="C1.WPF.Olap.C1OlapPanel"/> 
        /// business logic (data handling and processing, maintaining information about items, filtering, sorting, etc.).
        /// </summary>
        public C1OlapEngine OlapEngine
        {
            get { return _olapEngine; }
        }

        #endregion

        #region ** events

        /// <summary>
        /// Fires when the panel is updating (before aggregating). This event is fired during initial
        /// panel loading and when the settings have changed.
        /// </summary>
        public event EventHandler Updating;

        /// <summary>
        /// Raises the <see cref="Updating"/> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="System.EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnUpdating(EventArgs e)
        {
            // The view definition is compared before the cancel check, so ViewDefinitionChanged
            // can still fire for a cancelled update.
            OnViewDefinitionChanged(e);
            if (e is AsyncCompletedEventArgs && (e as AsyncCompletedEventArgs).Cancelled)
                return;

            if (Updating != null)
                Updating(this, e);
        }

        /// <summary>
        /// Fires when the panel is updated, after composing the output <see cref="System.Data.DataTable"/>.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Raises the <see cref="Updated"/> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="System.EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnUpdated(EventArgs e)
        {
            if (e is AsyncCompletedEventArgs && (e as AsyncCompletedEventArgs).Cancelled)
                return;

            if (Updated != null)
                Updated(this, e);
        }

        /// <summary>
        /// Fires when all the fields were loaded and placed into respective lists.
        /// </summary>
        public event EventHandler LoadedFields;

        /// <summary>
        /// Raises the <see cref="LoadedFields"/> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="System.EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnLoadedFields(EventArgs e)
        {
            if (LoadedFields != null)
                LoadedFields(this, e);
        }

        /// <summary>
        /// Gets or sets a string value containing XML with the settings that
        /// define an <see cref="C1.WPF.Olap.C1OlapPanel"/>'s layout and values. Use this
        /// property to persist and retrieve settings when to <see cref="C1.WPF.Olap.C1OlapPanel"/>.
        /// </summary>
        public string ViewDefinition
        {
            get { return _olapEngine.ViewDefinition; }
            set { _olapEngine.ViewDefinition = value; }
        }

        /// <summary>
        /// Fires when the panel settings have changed, after the panel is updated.
        /// </summary>
        public event EventHandler ViewDefinitionChanged;

        DataTemplate CreateValueTemplate()
        {
            return
                PlatformIndependent.C1LoadXaml<DataTemplate>(
          "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:local=\"http://schemas.veltenor.com/winfx/2006/xaml\">" +
          "<local:DraggableItem Background=\"Transparent\" HorizontalAlignment=\"Stretch\">" +
          "<Grid>" +
          "<Grid.Resources>" +
          "<local:SubtotalConverter x:Key=\"SubtotalConverter\" />" +
          "<local:VisibilityConverter x:Key=\"visibilityConverter\" />" +
          "</Grid.Resources>" +
          "<Grid.ColumnDefinitions>" +
          "<ColumnDefinition Width=\"*\" />" +
          "<ColumnDefinition Width=\"auto\" />" +
          "</Grid.ColumnDefinitions>" +
          "<StackPanel Orientation=\"Horizontal\">" +
          "<TextBlock Text=\"{Binding Caption}\" HorizontalAlignment=\"Stretch\" />" +
          "</StackPanel>" +
          "<TextBlock Grid.Column=\"1\" HorizontalAlignment=\"Right\" Visibility=\"{Binding Filter.IsActive,Converter={StaticResource visibilityConverter}}\" Text=\"&#xE16E;\" VerticalAlignment=\"Center\" FontFamily=\"Segoe UI Symbol\" />" +
          "</Grid>" +
          "</local:DraggableItem>" +
          "</DataTemplate>");
        }
        /// <summary>
        /// Connects <see cref="C1.WPF.Olap.C1OlapPanel"/> to an OLAP cube that is represented by a <see cref="C1.Olap.ICube"/> object.
        /// Once connected to a cube, <see cref="C1.WPF.Olap.C1OlapPanel"/> enables only those features related to OLAP.
        /// Connecting to a cube disables items such as <see cref="Fields"/>, <see cref="ValueFields"/>, and <see cref="FilterFields"/>.
        /// </summary>
        /// <param name="cubeName">
        /// Name of the OLAP cube to connect to. If this parameter is not specified, the first available cube will be used.
        /// </param>
        /// <param name="connectionString">
        /// A string that contains the data source information.
        /// </param>
        public void ConnectCube(string cubeName, string connectionString)
        {

            // In cube mode the flat field list is hidden and the tree of cube fields is shown
            // instead. The value template is set before connecting, so the value list shows the
            // filter mark from the start.
            _elementFields.Visibility = Visibility.Hidden;
            _elementCubeFields.Visibility = Visibility.Visible;
            // A template supplied by the theme overrides the built-in one.
            var dt = this._elementRoot.TryFindResource("cubeSubtotalFieldActive") as DataTemplate;
            if (dt == null)
                dt = CreateValueTemplate();

            this._elementValues.ItemTemplate = dt;

            
            // This needs the template parts, so the template must be applied before it is called.
            OlapEngine.ConnectCube(cubeName, connectionString);
            OnDataSourceChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Raises the <see cref="ViewDefinitionChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="System.EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnViewDefinitionChanged(EventArgs e)
        {
            string viewDef = this.ViewDefinition;
            // The last definition is cached, so the event fires only when the XML text actually
            // differs. The first call fires whenever the definition is not null.
            if (viewDef != _viewDefinition)
            {
                _viewDefinition = viewDef;
                if (ViewDefinitionChanged != null)
                    ViewDefinitionChanged(this, e);
            }
        }

        /// <summary>
        /// Fires when the panel DataSource changed.
        /// </summary>
        public event EventHandler DataSourceChanged;

        /// <summary>
        /// Raises the <see cref="DataSourceChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// <see cref="System.EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnDataSourceChanged(EventArgs e)
        {
            if (DataSourceChanged != null)
                DataSourceChanged(this, e);
        }
        #endregion

        internal void EnableFieldDrag(FrameworkElement e)
        {
            // Elements with a non-draggable field are never made drag sources, but they still get
            // click and context-menu handling. Elements whose context is not a DraggableField are
            // always draggable.
            var item = e.DataContext as DraggableField;
            if (item == null || item.CanDrag)
                _dragdropManager.RegisterDragSource(e, DragDropEffect.Move, ModifierKeys.None, false);
            // Removing each handler before adding it keeps it from being attached twice when the
            // same element is set up again, for example when a container is recycled.
            e.MouseLeftButtonDown -= _dragSource_MouseLeftButtonDown;
            e.MouseLeftButtonDown += _dragSource_MouseLeftButtonDown;
            e.MouseRightButtonUp -= _dragSource_MouseRightButtonUp;
            e.MouseRightButtonUp += _dragSource_MouseRightButtonUp;
            // This one is added without a prior removal, so running setup again on the same
            // element attaches it once more.
            e.MouseLeftButtonUp += _dragSource_MouseLeftButtonUp;
        }
        private void _dragSource_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_elementCtxMenu != null)
            {
                // show context menu associated with the field
                _elementCtxMenu.PlacementTarget = sender as FrameworkElement;
                _elementCtxMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                // Setting IsOpen to false and then true reopens the menu at the new mouse point
                // even if it is already open for another field.
                _elementCtxMenu.IsOpen = false;
                _elementCtxMenu.IsOpen = true;
                _elementCtxMenu.Visibility = Visibility.Visible;
                e.Handled = true;

                // This casts without a null check. The sender's DataContext must be a C1OlapField.
                var olapField = (sender as FrameworkElement).DataContext as C1OlapField;
                var list = olapField.ParentList;
                int i = list == null ? -1 : list.IndexOf(olapField);
                // Reordering commands are offered only inside an area list that holds two or more
                // fields. They are never offered in the master Fields list or for a field that has
                // no parent list.
                bool showMove = list != this._olapEngine.Fields && list != null && list.Count > 1;
                _elementCmdMoveUp.Visibility = showMove && i > 0 ? Visibility.Visible : Visibility.Collapsed;
                // When list is null, showMove is false, so the && stops before list.Count is read.
                _elementCmdMoveDown.Visibility = showMove && i < list.Count - 1 ? Visibility.Visible : Visibility.Collapsed;
                _elementCmdMoveToBeg.Visibility = showMove && i > 0 ? Visibility.Visible : Visibility.Collapsed;
                _elementCmdMoveToEnd.Visibility = showMove && i < list.Count - 1 ? Visibility.Visible : Visibility.Collapsed;
                _elementCmdTopSeparator.Visibility = showMove ? Visibility.Visible : Visibility.Collapsed;
                // A field with no parent list can go to any area. A field already in an area is
                // not offered a move to that same area.
                _elementCmdMoveToRows.Visibility = list == null || list != this._olapEngine.RowFields ? Visibility.Visible : Visibility.Collapsed;
                _elementCmdMoveToCols.Visibility = list == null || list != this._olapEngine.ColumnFields ? Visibility.Visible : Visibility.Collapsed;
                _elementCmdMoveToVals.Visibility = list == null || list != this._olapEngine.ValueFields ? Visibility.Visible : Visibility.Collapsed;
                _elementCmdMoveToFilter.Visibility = list == null || list != this._olapEngine.FilterFields ? Visibility.Visible : Visibility.Collapsed;
                _elementCmdRemoveField.Visibility = list != null ? Visibility.Visible : Visibility.Collapsed;
                // This only disables items that are already visible. Cube measures and KPIs stay
                // disabled for Rows, Columns and Filter, and hierarchies stay disabled for Values.
                _elementCmdMoveToRows.IsEnabled = CanDropToList(olapField, _elementRows);
                _elementCmdMoveToCols.IsEnabled = CanDropToList(olapField, _elementColumns);
                _elementCmdMoveToVals.IsEnabled = CanDropToList(olapField, _elementValues);
                _elementCmdMoveToFilter.IsEnabled = CanDropToList(olapField, _elementFilter);

                foreach (var item in this._elementCtxMenu.Items)
                {
                    C1MenuItem mItem = item as C1MenuItem;
                    if (mItem != null)
                    {
                        mItem.FontSize = this.FontSize;
                    }
                }
                
                // The Click handler reads the target field from this DataContext, so it must be
                // set for every open.
                _elementCtxMenu.DataContext = olapField;
            }
        }

        private void _dragSource_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This walks up to every ListBox ancestor, focuses it and selects the clicked field,
            // so a left click also selects the field.
            var cp = VisualTreeHelper.GetParent((FrameworkElement)sender) as ContentPresenter;
            var field = cp.Content as C1OlapField;

            var parents = Extensions.GetAllParents(cp);
            foreach (FrameworkElement v in parents)
            {
                if (v is ListBox)
                {
                    v.Focus();
                    (v as ListBox).SelectedItem = field;
                }
            }
        }

        private void _dragSource_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var olapField = ((FrameworkElement)sender).DataContext as C1OlapField;
                ShowFieldSettings(olapField);
            }

            // Marking the press handled keeps the drag hint from showing on a plain click.
            // Double-click opens the field settings.
            e.Handled = true; // do not show drag/drop hint without purpose
        }

        void _chkDeferUpdates_Click(object sender, EventArgs e)
        {
            var chk = sender as CheckBox;
            if (chk != null && _olapEngine != null)
            {
                // Checking the box opens an update batch, and unchecking it closes that batch.
                // Changes made in between are applied together when it is closed.
                if (chk.IsChecked.Value)
                    _olapEngine.BeginUpdate();
                else
                    _olapEngine.EndUpdate();
            }
        }

        void _mnuFieldCommand_Click(object sender, RoutedEventArgs e)
        {
            // check field to see it it's OK
            var olapField = _elementCtxMenu.DataContext as C1OlapField;
            if (olapField == null)
                return;

            try
            {
                // apply command to field
                this._olapEngine.BeginUpdate();
                var list = olapField.ParentList;
                var mnuItem = e.Source as MenuItem;
                int idx = list == null ? -1 : list.IndexOf(olapField);
                if (mnuItem == _elementCmdMoveUp && list != null)
                {
                    list.Remove(olapField);
                    // The index was read before the removal, so idx - 1 is the field's slot after
                    // it moves up one place. This relies on the menu showing Move Up only when idx
                    // > 0.
                    list.Insert(idx - 1, olapField);
                }
                else if (mnuItem == _elementCmdMoveDown && list != null)
                {
                    list.Remove(olapField);
                    // After the removal, the slot idx + 1 in the shorter list lies one place after
                    // the field's old position. Move Down is shown only when the field is not
                    // last, so this index is always valid.
                    list.Insert(idx + 1, olapField);
                }
                else if (mnuItem == _elementCmdMoveToBeg && list != null)
                {
                    list.Remove(olapField);
                    list.Insert(0, olapField);
                }
                else if (mnuItem == _elementCmdMoveToEnd && list != null)
                {
                    list.Remove(olapField);
                    // Count is read after the removal, so this inserts at the true end.
                    list.Insert(list.Count, olapField);
                }
                else if (mnuItem == _elementCmdMoveToRows)
                {
                    // These Add calls run even when the field has no parent list. The menu shows
                    // each Move To command only for a list other than the field's own.
                    this._olapEngine.RowFields.Add(olapField);
                }
                else if (mnuItem == _elementCmdMoveToCols)
                {
                    this._olapEngine.ColumnFields.Add(olapField);
                }
                else if (mnuItem == _elementCmdMoveToVals)
                {
                    this._olapEngine.ValueFields.Add(olapField);
                }
                else if (mnuItem == _elementCmdMoveToFilter)
                {
                    this._olapEngine.FilterFields.Add(olapField);
                }
                else if (mnuItem == _elementCmdRemoveField && list != null)
                {
                    list.Remove(olapField);
                }
                else if (mnuItem == _elementCmdFieldSettings)
                {
                    ShowFieldSettings(olapField);
                }
            }
            finally
            {
                // This runs for every command. A second click with no new right-click then finds a
                // null field and returns at once.
                _elementCtxMenu.DataContext = null;
                this._olapEngine.EndUpdate();
            }
        }

        private void ShowFieldSettings(C1OlapField olapField)
        {
            C1OlapFieldEditor cfe = new C1OlapFieldEditor(olapField);
            // The dialog size is fixed, and it takes the panel's font so it matches.
            var dlg = new C1Window()
            {
                Header = string.Format(C1.WPF.Olap.Resources.Resources.FieldSettingsParam, olapField.Caption),
                FontFamily = this.FontFamily,
                FontSize = this.FontSize,
                Content = cfe,
                Width = 600,
                Height = 350
            };
            dlg.CenterOnScreen();
            dlg.ModalBackground = UiHelpers.NeutralBrush;
            dlg.ShowModal();
        }

        void OlapEngine_Updating(object sender, EventArgs e)
        {
            OnUpdating(e);
        }

        void OlapEngine_Updated(object sender, EventArgs e)
        {
            OnUpdated(e);
        }

        void OlapEngine_LoadedFields(object sender, EventArgs e)
        {
            OnLoadedFields(e);
        }

        void _dragdropManager_DragDrop(object sender, DragDropEventArgs e)
        {
            // get the dragged and the drop targets
            var item = (VisualTreeHelper.GetParent(e.DragSource) as ContentPresenter).Content as C1OlapField;
            var dt = e.DropTarget as ItemsControl;
            var dstList = dt.ItemsSource as C1OlapFieldList;

            // check whether this item can be placed here
            if (!CanDropToList(item, dt))
                return;

            // check whether we're dropping on top of another item, and where
            var over = GetContentPresenter(e.GetPosition(null)) as C1OlapField;

            // Dropping on an item that belongs to this list inserts the field at that item's
            // position. Dropping on empty space or on an item from another list appends at the
            // end.
            int dropIndex = over != null && dstList.Contains(over) ? dstList.IndexOf(over) : dstList.Count;

            // remove item from the fields collection, we're dropping it on no particular place
            if (dstList == this.OlapEngine.Fields)
            {
                if (!ContainsElement(_elementFields, e.DragSource))
                    item.IsActive = false;
                return;
            }
            // This is -1 when the field comes from another list, and then it is only inserted at
            // dropIndex. When srcIndex equals dropIndex the field was dropped on itself and
            // nothing changes.
            int srcIndex = dstList.IndexOf(item);
            if (srcIndex != dropIndex)
            {
                try
                {
                    this.OlapEngine.BeginUpdate();
                    if (srcIndex > -1)
                    {
                        dstList.RemoveAt(srcIndex);
                        // Removing the item first shifts every later index down by one, so a drop
                        // point after the old position is moved back by one. Example: list
                        // [A,B,C,D], dragging A (index 0) onto D (index 3) removes A to give
                        // [B,C,D], and inserting at index 2 gives [B,C,A,D], which puts A just
                        // before D as the user aimed.
                        if (dropIndex > srcIndex) dropIndex--;
                    }
                    dstList.Insert(dropIndex, item);
                }
                finally
                {
                    this.OlapEngine.EndUpdate();
                }
            }
        }

        void _dragdropManager_DragLeave(object sender, DragDropEventArgs e)
        {
            _dragdropManager.Canvas.Cursor = null;
            _dragdropManager.Canvas.MouseMove -= new MouseEventHandler(Canvas_MouseMove);
        }

        void _dragdropManager_DragEnter(object sender, DragDropEventArgs e)
        {
            var item = (VisualTreeHelper.GetParent(e.DragSource) as ContentPresenter).Content as C1OlapField;
            var dt = e.DropTarget as ItemsControl;

            //dropping to the fields list is always OK

            // for other lists, some items can only dropped in certain places
            if (!CanDropToList(item, dt))
                _dragdropManager.Canvas.MouseMove += new MouseEventHandler(Canvas_MouseMove);
        }

        void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            _dragdropManager.Canvas.Cursor = Cursors.No;
        }

        // determine whether a field can be dropped in a target list
        bool CanDropToList(C1OlapField item, ItemsControl target)
        {
            // Only draggable fields carry a dimension type. Any other field can be dropped in
            // every list.
            if (item is DraggableField)
            {
                // Measures and KPIs are values only, so they are kept out of Filter, Rows and
                // Columns.
                if (target.Name == FilterElementName || target.Name == RowsElementName || target.Name == ColumnsElementName)
                    if ((item as DraggableField).DataType == C1.Olap.DimensionType.Measure || (item as DraggableField).DataType == C1.Olap.DimensionType.Kpi)
                        return false;
                // A type of zero or a hierarchy cannot be aggregated, so it is kept out of Values.
                // Targets are matched by element name, so the template's list names must stay as
                // given.
                if (target.Name == ValuesElementName)
                    if ((item as DraggableField).DataType == 0 || (item as DraggableField).DataType == C1.Olap.DimensionType.Hierarchy)
                        return false;
            }
            return true;
        }

        private object GetContentPresenter(Point pt)
        {
            var v = InputHitTest(pt) as Visual;
            while (v != null)
            {
                var cp = v as ContentPresenter;
                if (cp != null) return cp.Content;
                v = VisualTreeHelper.GetParent(v) as Visual;
            }
            return null;
        }

        private bool ContainsElement(UIElement parent, UIElement child)
        {
            for (var element = child as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (object.Equals(element, parent))
                {
                    return true;
                }
            }
            return false;
        }
        #region ** DP callbacks
        void OnDataSourcePropertyChanged(object oldValue)
        {
            // A source that is not IEnumerable becomes null in the engine.
            _olapEngine.DataSource = DataSource as IEnumerable;
            OnDataSourceChanged(EventArgs.Empty);
        }

        void OnShowTotalsRowsPropertyChanged(ShowTotals oldValue)
        {
            _olapEngine.ShowTotalsRows = ShowTotalsRows;
        }

        void OnShowTotalsColumnsPropertyChanged(ShowTotals oldValue)
        {
            _olapEngine.ShowTotalsColumns = ShowTotalsColumns;
        }

        void OnShowZerosPropertyChanged(bool oldValue)
        {
            _olapEngine.ShowZeros = ShowZeros;
        }
        #endregion

        #region ** DataSource property

        /// <summary>
        /// Gets or sets the source of the data in the control.
        /// </summary>
        /// <remarks>
        /// <para>The <see cref="System.Collections.IEnumerable"/> interface is sufficient for
        /// <see cref="C1OlapPanel"/> to build its grid output, so 
        /// you do not normally need to bind to objects that support the
        /// <see cref="System.Collections.IList"/> interface. However,
        /// binding to the collection returned by the <see cref="System.Data.DataView"/> class
        /// does add an IList to the bound object, so it's capable of two-way binding if necessary.
        /// </para>
        /// </remarks>
        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        #endregion

        #region ** ShowTotalsRows property

        /// <summary>
        /// Gets or sets a value determining whether <see cref="C1OlapPanel"/> should
        /// include grand totals in the grid.
        /// </summary>
        /// <remarks>
        /// <see cref="ShowTotalsRows"/> controls whether the grand total row should
        /// be included in the grid when the <see cref="DataSource"/> property is set.
        /// </remarks>
        [System.ComponentModel.DefaultValue(ShowTotals.GrandTotals)]
        public C1.Olap.ShowTotals ShowTotalsRows
        {
            get { return (C1.Olap.ShowTotals)GetValue(ShowTotalsRowsProperty); }
            set { SetValue(ShowTotalsRowsProperty, value); }
        }
        #endregion

        #region ** ShowTotalsColumns property

        /// <summary>
        /// Gets or sets a value determining whether <see cref="C1OlapPanel"/> should
        /// include grand totals in the grid.
        /// </summary>
        /// <remarks>
        /// <see cref="ShowTotalsColumns"/> controls whether the grand total rows should
        /// be included in the grid when the <see cref="DataSource"/> property is set.
        /// </remarks>
        [System.ComponentModel.DefaultValue(ShowTotals.GrandTotals)]
        public C1.Olap.ShowTotals ShowTotalsColumns
        {
            get { return (C1.Olap.ShowTotals)GetValue(ShowTotalsColumnsProperty); }
            set { SetValue(ShowTotalsColumnsProperty, value); }
        }
        #endregion

        #region ** ShowZeros property

        /// <summary>
        /// Gets or sets a value determining whether null values in the grid output should
        /// be displayed as zeros.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowZeros
        {
            get { return (bool)GetValue(ShowZerosProperty); }
            set { SetValue(ShowZerosProperty, value); }
        }
        #endregion

        #region ** template implementation

        string _viewDefinition = null;

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string missing = string.Empty;

            base.OnApplyTemplate();


            this._elementRoot = GetTemplateChild<Grid>(RootElementName, true, ref missing);
            this._elementCubeFields = GetTemplateChild<C1TreeView>(CubeFieldsElementName, true, ref missing);
            this._elementFields = GetTemplateChild<ListBox>(FieldsElementName, true, ref missing);
            this._elementFilter = GetTemplateChild<ListBox>(FilterElementName, true, ref missing);
            this._elementRows = GetTemplateChild<ListBox>(RowsElementName, true, ref missing);
            this._elementColumns = GetTemplateChild<ListBox>(ColumnsElementName, true, ref missing);
            this._elementValues = GetTemplateChild<ListBox>(ValuesElementName, true, ref missing);
            this._elementCtxMenu = GetTemplateChild<ContextMenu>(CtxMenuElementName, true, ref missing);
            // Menu parts are optional here, but the context menu code uses them without null
            // checks.
            this._elementCmdMoveUp = GetTemplateChild<MenuItem>(CmdMoveUpElementName, false, ref missing);
            this._elementCmdMoveDown = GetTemplateChild<MenuItem>(CmdMoveDownElementName, false, ref missing);
            this._elementCmdMoveToBeg = GetTemplateChild<MenuItem>(CmdMoveToBegElementName, false, ref missing);
            this._elementCmdMoveToEnd = GetTemplateChild<MenuItem>(CmdMoveToEndElementName, false, ref missing);
            this._elementCmdMoveToRows = GetTemplateChild<MenuItem>(CmdMoveToRowsElementName, false, ref missing);
            this._elementCmdMoveToCols = GetTemplateChild<MenuItem>(CmdMoveToColsElementName, false, ref missing);
            this._elementCmdMoveToVals = GetTemplateChild<MenuItem>(CmdMoveToValsElementName, false, ref missing);
            this._elementCmdMoveToFilter = GetTemplateChild<MenuItem>(CmdMoveToFilterElementName, false, ref missing);
            this._elementCmdRemoveField = GetTemplateChild<MenuItem>(CmdRemoveFieldElementName, false, ref missing);
            this._elementCmdFieldSettings = GetTemplateChild<MenuItem>(CmdFieldSettingsElementName, false, ref missing);
            this._elementCmdTopSeparator = GetTemplateChild<Separator>(CmdTopSeparatorElementName, false, ref missing);
            // Required parts that are missing cause an exception at run time. In design mode, or
            // when there is no template, the error is skipped, but then InitFields never runs and
            // no lists are bound.
            if (!string.IsNullOrEmpty(missing))
            {
                if (Template == null) return;
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1OlapPanel.\nDetails: {0}", missing));
                return;
            }

            // Binding happens only after every part has been found, because InitFields uses them
            // all.
            this.InitFields();
        }
        private T GetTemplateChild<T>(string name, bool required, ref string missing) where T : class
        {
            var ctl = this.GetTemplateChild(name);
            PartValidator.ValidatePart(typeof(T), "template part", name, ctl, required, ref missing);
            return ctl as T;
        }

        private void Panel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press anywhere on the panel hides the menu. The right button release on a
            // field shows it again.
            _elementCtxMenu.Visibility = Visibility.Hidden;
        }

        private void Engine_UpdateProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.IsEnabled = false;
        }

        private void Engine_Updated(object sender, EventArgs e)
        {
            this.IsEnabled = true;
        }
        #endregion
    }
}
