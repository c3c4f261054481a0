/*
 * Customizes the cells of a Gantt view's task grid: column headers, row headers, editors, cell
 * borders and cell content. Row headers show an error icon, a check mark for finished tasks and a
 * task number from GetRowIndex, and they widen the header column to fit. Some bound columns get
 * special content: a percent text, a text with a "..." button that opens a task info dialog, or a
 * collapse glyph and outline indent on the name. A task's field styles are matched to a column by
 * name, with the newest match winning, and are applied twice: as the background in
 * CreateCellBorder and as text formatting in CreateCellContent through TuneCell.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;
using C1.WPF;
using C1.WPF.FlexGrid;
using C1.WPF.Localization;
using C1.WPF.Schedule;
using C1.GanttView;
using C1.WPF.DateTimeEditors;
using C1.WPF.GanttView;
using GridView = C1.WPF.GanttView.GridView;
using FieldStyle = C1.WPF.GanttView.FieldStyle;
using FieldStyleCollection = C1.WPF.GanttView.FieldStyleCollection;
using Column = C1.WPF.FlexGrid.Column;
using Task = C1.GanttView.Task;

internal partial class GanttCellFactory : CellFactory
{
    /// <summary>
    /// Recolors the header text with the view's bar brush, but only when the base content is a
    /// plain TextBlock.
    /// </summary>
    public override void CreateColumnHeaderContent(C1FlexGrid grid, Border cell, CellRange range)
    {
        base.CreateColumnHeaderContent(grid, cell, range);
        var tb = cell.Child as TextBlock;
        if (tb != null)
            tb.Foreground = ((GridView)grid).View.BarBrush;
    }

    /// <summary>
    /// Builds a horizontal panel of indicators and adds up an estimated width for it, so the header
    /// column can be widened to fit its content.
    /// </summary>
    public override void CreateRowHeaderContent(C1FlexGrid grid, Border cell, CellRange range)
    {
        var task = (grid.Rows[range.Row].DataItem as BaseTask);
        var gantGrid = (GridView)grid;

        var sp = new StackPanel { Orientation = Orientation.Horizontal };
        double width = 0;
        // The error icon appears only in the first header column when ShowErrors is on, and 20
        // pixels are reserved for it.
        if (grid.ShowErrors && range.Column == 0 && task != null)
        {
            var error = task.ErrorMessage;
            if (!string.IsNullOrEmpty(error))
            {
                var border = new Border();
                var image = new System.Windows.Controls.Image { Stretch = Stretch.None, Margin = new Thickness(1), Source = GetErrorImage() };
                border.Child = image;
                sp.Children.Add(border);
                SetErrorTip(grid, border, error);
                width += 20;
            }
        }

        // show ✔ for done tasks
        if (task != null && task.PercentComplete == 1)
        {
            // The check mark appears only when PercentComplete is exactly 1. Its measured text
            // width plus 10 is added to the width estimate.
            var tb = new TextBlock();
            tb.Text = "✔";
            tb.FontSize = 12;
            tb.FontFamily = new FontFamily("Segoe UI Symbol");
            tb.Foreground = Brushes.ForestGreen;
            tb.VerticalAlignment = gantGrid.TextVerticalAlignment;
            sp.Children.Add(tb);
            width += TimescaleHelper.MeasureTextSize(tb.Text, tb.FontFamily, tb.FontSize, tb.FontWeight).Width + 10;
        }

        // show row number
        var rowNumberBlock = new TextBlock();
        rowNumberBlock.VerticalAlignment = gantGrid.TextVerticalAlignment;
        rowNumberBlock.TextAlignment = TextAlignment.Center;
        rowNumberBlock.Margin = new Thickness(1);
        // GetRowIndex returns -1 for a task it cannot place, and that row header then shows no
        // number.
        int rowNumber = GetRowIndex(task, gantGrid.View);
        rowNumberBlock.Text = rowNumber != -1 ? rowNumber.ToString() : "";
        if (grid.RowHeaderForeground != null)
            rowNumberBlock.Foreground = grid.RowHeaderForeground;
        if (grid.HeaderFontWeight.HasValue)
            rowNumberBlock.FontWeight = grid.HeaderFontWeight.Value;
        width += TimescaleHelper.MeasureTextSize(rowNumberBlock.Text, rowNumberBlock.FontFamily, rowNumberBlock.FontSize, rowNumberBlock.FontWeight).Width + 10;
        sp.Children.Add(rowNumberBlock);

        cell.Child = sp;

        // The header column only ever grows. For example, the first row numbered 10 needs more
        // width than rows 1 to 9, so the column widens at that row and stays wide.
        if (grid.RowHeaders.Columns[0].ActualWidth < width)
            grid.RowHeaders.Columns[0].Width = new GridLength(width);
    }

    /// <summary>
    /// Numbers rows with 0 for the project summary and the list position plus one for tasks: the
    /// task at index 4 gets 5. Any BaseTask that is not a Task is cast to TaskWrapper and numbered
    /// by its ParentTask. A task missing from the list gets -1.
    /// </summary>
    private int GetRowIndex(C1.GanttView.BaseTask task, C1.WPF.GanttView.C1GanttView gantView)
    {
        int index = -1;
        if (task == gantView.ProjectSummary)
            index = 0;
        else
        {
            var t = task as Task;
            if (t == null)
                t = ((TaskWrapper)task).ParentTask;

            index = gantView.Tasks.IndexOf(t);
            if (index != -1)
                index = index + 1;
        }
        return index;
    }

    /// <summary>
    /// Columns typed DateTime? have the base editor replaced by a C1DatePicker bound through the
    /// column's own binding. Other columns keep the base editor and only get the grid's vertical
    /// alignment.
    /// </summary>
    public override void CreateCellContentEditor(C1FlexGrid grid, Border cell, CellRange range)
    {
        base.CreateCellContentEditor(grid, cell, range);

        var gridView = grid as GridView;
        (cell.Child as FrameworkElement).VerticalAlignment = gridView.TextVerticalAlignment;
        var col = grid.Columns[range.Column];
        if (col.DataType == typeof(DateTime?))
        {
            var datepicker = new C1DatePicker();
            datepicker.SetBinding(C1DatePicker.SelectedDateProperty, col.Binding);
            cell.Child = datepicker;
        }
    }

    /// <summary>
    /// Paints the background of a data cell from the matching field style. Foreground and font come
    /// later, from TuneCell in CreateCellContent.
    /// </summary>
    public override System.Windows.Controls.Border CreateCellBorder(C1FlexGrid grid, CellType cellType, CellRange range)
    {
        var cell = base.CreateCellBorder(grid, cellType, range);
        if (cellType == CellType.Cell)
        {
            var task = (grid.Rows[range.Row].DataItem as BaseTask);
            var col = grid.Columns[range.Column];
            // A row with no task (a blank or new row) gets no field style.
            var fieldStyles = task?.FieldStyles;
            if (fieldStyles != null && fieldStyles.Count > 0)
            {
                var fieldStyle = GetFieldStyle(col.ColumnName, fieldStyles);
                if (fieldStyle != null)
                    cell.Background = new SolidColorBrush(fieldStyle.BackgroundColor);
            }
        }
        return cell;
    }

    public override void CreateCellContent(C1FlexGrid grid, Border cell, CellRange range)
    {
        var gantGrid = grid as GridView;
        var tk = (grid.Rows[range.Row].DataItem as BaseTask);
        var col = grid.Columns[range.Column];
        base.CreateCellContent(grid, cell, range);
        (cell.Child as FrameworkElement).VerticalAlignment = gantGrid.TextVerticalAlignment;
        // A row with no task (a blank or new row) keeps the base content only.
        if (tk == null) return;

        // Summary tasks and SummaryTask2 rows both get the collapse glyph in the Name column.
        bool summaryOrGroup = tk.Summary || tk is SummaryTask2;

        // Cases are chosen by the bound property name, while field styles further down are matched
        // by the column name.
        switch (col.BoundPropertyName)
        {
            // The P0 format rounds to whole percent: 0.456 shows as about 46%, with
            // culture-dependent spacing and sign placement. Font and brushes come from the base
            // TextBlock before it is replaced.
            case "GridPercent":
                var tb = new TextBlock();
                tb.TextAlignment = TextAlignment.Right;
                tb.VerticalAlignment = gantGrid.TextVerticalAlignment;
                tb.Text = tk.PercentComplete.ToString("P0");
                CopyTextPropertiesToTextBlock(tb, cell.Child as TextBlock);
                cell.Child = tb;
                break;

            // These four cases show the bound text with a "..." button, and each button opens a
            // different page of the view's task info dialog.
            case "ResourceNames":
                var resourcesButton = CreateButton(cell, col);
                resourcesButton.Command = new RelayCommand(() => gantGrid.View.ShowTaskInfoDialog(TaskInfoKind.Resources));
                break;

            case "GridPredecessors":
                var predecessorsButton = CreateButton(cell, col);
                predecessorsButton.Command = new RelayCommand(() => gantGrid.View.ShowTaskInfoDialog(TaskInfoKind.Predecessors));
                break;

            case "Calendar":
                var calendarButton = CreateButton(cell, col);
                calendarButton.Command = new RelayCommand(() => gantGrid.View.ShowTaskInfoDialog(TaskInfoKind.Calendar));
                break;

            case "Notes":
                var notesButton = CreateButton(cell, col);
                notesButton.Command = new RelayCommand(() => gantGrid.View.ShowTaskInfoDialog(TaskInfoKind.Notes));
                break;

            case "Name":
                if (summaryOrGroup)
                {
                    var collapseTextBlock = new TextBlock();
                    collapseTextBlock.VerticalAlignment = gantGrid.TextVerticalAlignment;
                    collapseTextBlock.SetBinding(TextBlock.ForegroundProperty, new Binding().From(gantGrid, x => x.Foreground));
                    collapseTextBlock.Text = tk.IsCollapsed ? "⊞" : "⊟";
                    collapseTextBlock.FontFamily = new FontFamily("Segoe UI Symbol");
                    collapseTextBlock.FontSize = 16;

                    // The handler reads the row's task again at click time and flips IsCollapsed.
                    // Marking the event handled keeps the mouse-down from reaching the grid's own
                    // handling.
                    collapseTextBlock.MouseDown += (sender, e) =>
                    {
                        var task = (grid.Rows[range.Row].DataItem as BaseTask);
                        task.IsCollapsed = !task.IsCollapsed;
                        if (tk.IsCollapsed)
                            collapseTextBlock.Text = "⊞";
                        else
                            collapseTextBlock.Text = "⊟";
                        e.Handled = true;
                    };

                    // Three columns: the glyph sized to fit, a 5-pixel gap, and the name text
                    // filling the rest.
                    var nameGrid = new Grid();
                    var column0 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) };
                    var column1 = new ColumnDefinition { Width = new GridLength(5, GridUnitType.Pixel) };
                    var column2 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                    nameGrid.ColumnDefinitions.Add(column0);
                    nameGrid.ColumnDefinitions.Add(column1);
                    nameGrid.ColumnDefinitions.Add(column2);
                    // The base content is detached from the cell first, because a WPF element can
                    // have only one parent at a time.
                    var child = cell.Child;
                    cell.Child = null;
                    nameGrid.Children.Add(child);
                    nameGrid.Children.Add(collapseTextBlock);
                    Grid.SetColumn(collapseTextBlock, 0);
                    Grid.SetColumn(child, 2);
                    cell.Child = nameGrid;
                }
                // The outline level is reduced by one unless the project summary is shown or a
                // sort is applied. For example, OutlineLevel 2 with a TreeIndent of 16 gives a
                // 16-pixel indent, or 32 when the summary is shown.
                var level = gantGrid.View.ShowProjectSummary || gantGrid.View.IsSortApplied ? tk.OutlineLevel : tk.OutlineLevel - 1;
                (cell.Child as FrameworkElement).Margin = new Thickness(level * grid.TreeIndent, 0, 0, 0);
                break;
        }

        // Field styles are applied after the switch, so TuneCell formats the content that was just
        // built, not the base content it replaced.
        var fieldStyles = tk.FieldStyles;
        if (fieldStyles.Count > 0)
        {
            var fieldStyle = GetFieldStyle(col.ColumnName, fieldStyles);
            if (fieldStyle != null)
                TuneCell(cell, fieldStyle);
        }
    }

    /// <summary>
    /// Searches from the end so that the most recently added match wins. A style whose Field is
    /// TaskField.None matches every column. With styles [Name style, None style], the Name column
    /// gets the None style. Returns null when nothing matches.
    /// </summary>
    private FieldStyle GetFieldStyle(string fieldName, FieldStyleCollection styles)
    {
        for (int i = styles.Count - 1; i >= 0; i--)
            if (styles[i].Field == TaskField.None || styles[i].FieldName.Equals(fieldName))
                return styles[i];
        return null;
    }

    /// <summary>
    /// Replaces the cell's content with a grid that holds a TextBlock bound to the column and a
    /// right-aligned "..." button over it. It must run while cell.Child is still the base
    /// TextBlock, because its text properties are copied from there. Padding is set to zero so the
    /// button reaches the cell edge.
    /// </summary>
    private Button CreateButton(Border cell, Column col)
    {
        var panel = new Grid();
        var button = new Button { Content = "...", HorizontalAlignment = HorizontalAlignment.Right };
        var textBlock = new TextBlock();
        CopyTextPropertiesToTextBlock(textBlock, cell.Child as TextBlock);
        textBlock.SetBinding(TextBlock.TextProperty, col.Binding);
        panel.Children.Add(textBlock);
        panel.Children.Add(button);
        cell.Child = panel;
        cell.Padding = new Thickness(0);
        return button;
    }

    /// <summary>
    /// Copies font and brushes so that replacement text looks like the base content. The source
    /// must not be null.
    /// </summary>
    private void CopyTextPropertiesToTextBlock(TextBlock target, TextBlock source)
    {
        target.FontFamily = source.FontFamily;
        target.FontSize = source.FontSize;
        target.FontWeight = source.FontWeight;
        target.Background = source.Background;
        target.Foreground = source.Foreground;
    }

    /// <summary>
    /// Applies the style's foreground, font and decorations to a TextBlock that VTreeHelper finds
    /// under the cell. A cell where none is found is left unchanged.
    /// </summary>
    private void TuneCell(Border cell, FieldStyle fieldStyle)
    {
        var textBlock = (TextBlock)VTreeHelper.GetChildOfType(cell, typeof(TextBlock));
        if (textBlock != null)
        {
            textBlock.Foreground = new SolidColorBrush(fieldStyle.ForegroundColor);
            textBlock.FontFamily = fieldStyle.FontFamily;
            textBlock.FontStyle = fieldStyle.FontStyle;
            textBlock.FontWeight = fieldStyle.FontWeight;
            textBlock.FontSize = fieldStyle.FontSize;
            textBlock.TextDecorations = fieldStyle.TextDecorations;
        }
    }
}
