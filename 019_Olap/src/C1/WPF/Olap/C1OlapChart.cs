using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.Olap;
using C1.WPF.C1Chart;

namespace C1.WPF.Olap
{
    /// <summary>
    /// Charts the output of a <see cref="C1OlapPanel"/>: one series per output column (subtotals left out), one
    /// point per output row, titled with the view's title and with a legend of the series.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Grid))]
    [TemplatePart(Name = ChartElementName, Type = typeof(C1.WPF.C1Chart.C1Chart))]
    [TemplatePart(Name = LegendElementName, Type = typeof(ItemsControl))]
    [TemplatePart(Name = TitleElementName, Type = typeof(TextBlock))]
    public class C1OlapChart : Control
    {
        internal const string RootElementName = "Root";
        internal const string ChartElementName = "Chart";
        internal const string LegendElementName = "Legend";
        internal const string TitleElementName = "Title";

        internal Grid _elementRoot;
        internal C1.WPF.C1Chart.C1Chart _elementChart;
        internal ItemsControl _elementLegend;
        internal TextBlock _elementTitle;

        /// <summary>
        /// Identifies the <see cref="DataSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(C1OlapPanel), typeof(C1OlapChart), new PropertyMetadata(OnDataSourceChanged));

        static C1OlapChart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1OlapChart), new FrameworkPropertyMetadata(typeof(C1OlapChart)));
        }

        /// <summary>
        /// Gets or sets the panel whose output is charted.
        /// </summary>
        public C1OlapPanel DataSource
        {
            get { return (C1OlapPanel)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (C1OlapChart)d;
            var oldPanel = e.OldValue as C1OlapPanel;
            if (oldPanel != null)
                oldPanel.Updated -= chart.Panel_Updated;
            if (chart.DataSource != null)
                chart.DataSource.Updated += chart.Panel_Updated;
            chart.UpdateChart();
        }

        private void Panel_Updated(object sender, EventArgs e)
        {
            UpdateChart();
        }

        /// <summary>
        /// Fills the chart from the panel's current output.
        /// </summary>
        public void UpdateChart()
        {
            if (_elementChart == null || DataSource == null)
                return;
            C1OlapEngine engine = DataSource.OlapEngine;
            DataTable table = engine.OlapTable;
            var subtotalRows = engine.GetSubtotalRows();
            var subtotalColumns = engine.GetSubtotalColumns();
            var rows = table.Rows.Cast<DataRow>().Where(r => !subtotalRows.ContainsKey(r)).ToList();

            var data = _elementChart.Data;
            data.Children.Clear();
            data.ItemNames = rows.Select(r => GetCaption(engine.GetOlapKey(r))).ToArray();
            foreach (DataColumn col in table.Columns)
            {
                if (subtotalColumns.ContainsKey(col))
                    continue;
                C1OlapKey key = engine.GetOlapKey(col);
                var series = new DataSeries
                {
                    Label = key == null ? col.ColumnName : col.Caption,
                    Tag = key == null || key.ValueField == null ? string.Empty : key.ValueField.Format,
                    ValuesSource = rows.Select(r => r[col] is double ? (double)r[col] : 0.0).ToArray()
                };
                data.Children.Add(series);
            }
            if (_elementTitle != null)
                _elementTitle.Text = engine.GetViewTitle();
        }

        private static string GetCaption(C1OlapKey key)
        {
            if (key == null || key.Values.Length == 0)
                return C1.WPF.Olap.Resources.Resources.Total;
            return string.Join(" ", Enumerable.Range(0, key.Values.Length).Select(i => key.GetFormattedValue(i)));
        }

        /// <summary>
        /// Finds the template parts and charts the current output.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string missing = string.Empty;
            base.OnApplyTemplate();
            _elementRoot = GetTemplateChild<Grid>(RootElementName, true, ref missing);
            _elementChart = GetTemplateChild<C1.WPF.C1Chart.C1Chart>(ChartElementName, true, ref missing);
            _elementLegend = GetTemplateChild<ItemsControl>(LegendElementName, true, ref missing);
            _elementTitle = GetTemplateChild<TextBlock>(TitleElementName, true, ref missing);
            if (!string.IsNullOrEmpty(missing))
            {
                if (Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1OlapChart.\nDetails: {0}", missing));
                return;
            }
            _elementLegend.DataContext = _elementChart;
            UpdateChart();
        }

        private T GetTemplateChild<T>(string name, bool required, ref string missing) where T : class
        {
            DependencyObject child = GetTemplateChild(name);
            PartValidator.ValidatePart(typeof(T), "template part", name, child, required, ref missing);
            return child as T;
        }
    }
}
