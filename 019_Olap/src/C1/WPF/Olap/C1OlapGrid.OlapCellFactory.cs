using C1.Olap;
using C1.WPF.FlexGrid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;


namespace C1.WPF.Olap
{
    public partial class C1OlapGrid : C1FlexGrid
    {
        /// <summary>
        /// Cell factory for olap grids.
        /// </summary>
        public class OlapCellFactory : CellFactory
        {
            /// <summary>
            /// Customize colunm headers
            /// </summary>
            /// <param name="grid">The flex grid</param>
            /// <param name="bdr">The generated border</param>
            /// <param name="range">Column header range</param>
            public override void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange range)
            {
                base.CreateColumnHeaderContent(grid, bdr, range);
                TextBlock tb = bdr.Child as TextBlock;
                string header = (grid.ColumnHeaders[range.Row, range.Column] ?? "").ToString();
                if (string.IsNullOrEmpty(header) && tb != null)
                    tb.Text = header;                
            }

            /// <summary>
            /// Creates a cell for the CellsPresenter to use.
            /// </summary>
            /// <param name="grid">The <see cref="C1FlexGrid"/> the CellFactory belongs to.</param>
            /// <param name="cellType">The CellType.</param>
            /// <param name="range">The range that will be assigned to this cell.</param>
            /// <returns></returns>
            public override FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange range)
            {
                Border cell = base.CreateCell(grid, cellType, range) as Border;
                C1OlapGrid og = grid as C1OlapGrid;
                var olap = og.DataSource;
                if (olap != null)
                {
                    var engine = olap.OlapEngine;
                    bool canToggleRow = (cellType == CellType.RowHeader) &&
                        range.RowSpan > 1 &&
                        range.Column < grid.RowHeaders.Columns.Count - 1 &&
                        engine.ShowTotalsRows == ShowTotals.Subtotals &&
                        og.CollapsibleSubtotals;

                    bool canToggleColumn = (cellType == CellType.ColumnHeader) &&
                        range.ColumnSpan > engine.ValueFields.Count &&
                        range.Row < grid.ColumnHeaders.Rows.Count - 1 &&
                        engine.ShowTotalsColumns == ShowTotals.Subtotals &&
                        og.CollapsibleSubtotals;
                    if (canToggleRow || canToggleColumn)
                    {
                        UIElement child = cell.Child;
                        cell.Child = null;

                        StackPanel sp = new StackPanel();
                        sp.Orientation = Orientation.Horizontal;
                        var image = new Image();
                        image.Stretch = Stretch.None;
                        image.VerticalAlignment = VerticalAlignment.Center;

                        if (canToggleRow)
                        {
                            image.Source = og.HasHiddenRows(range) ? _collapseImage : _expandImage;
                            image.Tag = og.Rows[range.Row];
                        }
                        else
                        {
                            image.Source = og.HasHiddenColumns(range) ? _collapseImage : _expandImage;
                            image.Tag = og.Columns[range.Column];
                        }
                        // handle the click on the image so the buttons
                        // work even when the grid is read-only.
                        image.MouseLeftButtonDown += image_MouseLeftButtonDown;

                        sp.Children.Add(image);
                        sp.Children.Add(child);

                        cell.Child = sp;
                    }
                }
                return cell;
            }

            /// <summary>
            /// Apply custom styles to the cells in the passed in Panel using the passed Row and Column.
            /// </summary>
            /// <param name="grid">The FlexGrid that owns the cell.</param>
            /// <param name="cellType">The CellType.</param>
            /// <param name="range">The range of the column header cell.</param>
            /// <param name="bdr">The <see cref="Border"/> containing the value.</param>
            public override void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
            {
                if (cellType == CellType.Cell)
                {
                    C1OlapGrid olapGrid = grid as C1OlapGrid;

                    // don't add styles to selected cells
                    if (grid.GetSelectedState(range) != SelectedState.None)
                        return;

                    // get OlapEngine engine to check fields and styles
                    if (olapGrid.DataSource == null)
                        return;
                    var engine = olapGrid.DataSource.OlapEngine;

                    // get data for this cell
                    DataRowView rowView = olapGrid.Rows[range.Row].DataItem as DataRowView;
                    if (rowView == null)
                        return;
                    DataColumn col = engine.OlapTable.Columns[range.Column];

                    // don't add styles to subtotal cells
                    var rows = engine.GetSubtotalRows();
                    var cols = engine.GetSubtotalColumns();
                    if (rows.ContainsKey(rowView.Row) || cols.ContainsKey(col))
                        return;

                    // get OlapEngine field and check styles
                    C1OlapField valueField = engine.GetOlapKey(col).ValueField;
                    if (valueField == null ||
                        valueField.StyleHigh.IsEmpty && 
                        valueField.StyleLow.IsEmpty &&
                        valueField.Style.IsEmpty)
                    {
                        return;
                    }

                    // get low/high/cell values
                    double low = 0, high = 0;
                    if (valueField.StyleHigh.ConditionType == ConditionType.Percentage ||
                        valueField.StyleLow.ConditionType == ConditionType.Percentage)
                    {
                        ValueStatistics st = GetStats(col, engine.GetSubtotalRows());
                        low = st.GetValue(C1.Olap.Subtotal.Min);
                        high = st.GetValue(C1.Olap.Subtotal.Max);
                    }
                    CellStyle cellStyle = null;
                    double value = toDouble(grid[range.Row, range.Column]);
                    // get cell style
                    if (valueField.StyleHigh.AppliesTo(value, low, high))
                    {
                        cellStyle = GetCellStyle(valueField.StyleHigh);
                    }
                    else if (valueField.StyleLow.AppliesTo(value, low, high))
                    {
                        cellStyle = GetCellStyle(valueField.StyleLow);
                    }
                    else if (!valueField.Style.IsEmpty)
                    {
                        cellStyle = GetCellStyle(valueField.Style);
                    }

                    // apply cell style
                    if (cellStyle != null)
                        cellStyle.Apply(bdr);
                }
            }

            /// <summary>
            /// Clears cached styles and statistics.
            /// </summary>
            public void ClearStyleCache()
            {
                _stats.Clear();
                _styles.Clear();
            }

            /// <summary>
            /// Get/create cell style from <see cref="C1OlapFieldStyle"/>.
            /// </summary>
            /// <param name="os">OlapFieldStyle that needs CellStyle</param>
            /// <returns></returns>
            private CellStyle GetCellStyle(C1OlapFieldStyle os)
            {
                CellStyle cs = null;
                if (!_styles.TryGetValue(os, out cs))
                {
                    cs = new CellStyle();
                    if (os.BackColor != null) cs.Background = new SolidColorBrush(os.BackColor.Value);
                    if (os.ForeColor != null) cs.Foreground = new SolidColorBrush(os.ForeColor.Value);
                    if (os.FontBold != null)
                    {
                        if (os.FontBold.Value) cs.FontWeight = FontWeights.Bold;
                    }
                    _styles[os] = cs;
                }
                return cs;
            }
            /// <summary>
            /// Get/create statistics object for a data column.
            /// </summary>
            /// <param name="col">The column whose values are summarized.</param>
            /// <param name="rows">Subtotal rows to leave out.</param>
            /// <returns></returns>
            private ValueStatistics GetStats(DataColumn col, Dictionary<DataRow, bool> rows)
            {
                ValueStatistics dsc = null;
                if (!_stats.TryGetValue(col, out dsc))
                {
                    dsc = new ValueStatistics();
                    foreach (DataRow row in col.Table.Rows)
                    {
                        if (!rows.ContainsKey(row))
                        {
                            dsc.AddValue(toDouble(row[col]), 1);
                        }
                    }
                    _stats[col] = dsc;
                }
                return dsc;
            }
            /// <summary>
            /// Convert input object to double.
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            private static double toDouble(object value)
            {
                if (value is double)
                    return (double)value;
                if (value is string)
                {
                    double d;
                    if (double.TryParse((string)value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentUICulture, out d))
                        return d;
                }
                return 0.0;
            }

            // Cached olap statistics couples
            private Dictionary<DataColumn, ValueStatistics> _stats = new Dictionary<DataColumn, ValueStatistics>();
            // Cached cell styles couples
            private Dictionary<C1OlapFieldStyle, CellStyle> _styles = new Dictionary<C1OlapFieldStyle, CellStyle>();

            private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                e.Handled = true;

                var image = sender as Image;
                var border = (image.Parent as StackPanel).Parent as Border;
                var range = new CellRange(border);

                // get clicked row span
                C1.WPF.FlexGrid.Row row = image.Tag as C1.WPF.FlexGrid.Row;
                if (row != null)
                {
                    var grid = row.Grid as C1OlapGrid;
                    range = grid.MergedRowRange(range.Row, range.Column);
                    var expand = grid.HasHiddenRows(range);
                    grid.ToggleRowExpanded(range, expand);
                }

                // get clicked column span
                C1.WPF.FlexGrid.Column col = image.Tag as C1.WPF.FlexGrid.Column;
                if (col != null)
                {
                    var grid = col.Grid as C1OlapGrid;
                    range = grid.MergedColumnRange(range.Row, range.Column);
                    var expand = grid.HasHiddenColumns(range);
                    grid.ToggleColumnExpanded(range, expand);
                }
            }
        }
    }
}
