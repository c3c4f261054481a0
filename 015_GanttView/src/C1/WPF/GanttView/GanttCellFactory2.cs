/*
 * Draws a Gantt chart's timescale header and chart body inside a FlexGrid by building WPF
 * elements. The header path stacks one horizontal panel for each visible timescale tier and splits
 * each tier into bordered label cells. Each cell's pixel width is its date span times
 * PixelsPerDay: coarse units step through the tier's GetValue/GetDate indexes, and finer units use
 * fixed arithmetic from an aligned anchor. The body path builds one Grid with per-column shading
 * (PaintDay colors, nonworking time, today and project start/finish lines) beneath a panel of row
 * grids holding gridlines, task bars, progress lines and links. Both entry points store the chart
 * view in _grid, which the helper methods read, so one of them must run before any helper is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using C1.WPF.FlexGrid;
using System.Windows.Controls;
using C1.WPF.GanttView;
using C1.GanttView;
using C1.WPF.Localization;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace C1.WPF.GanttView
{
    class GanttCellFactory2 : C1.WPF.FlexGrid.CellFactory
    {
        #region Data Members
        /// <summary>
        /// Set by CreateColumnHeaderContent and CreateCellContent and read by
        /// AppendCalendarTierCells, AppendTimedTierCells, SetLabelText and DrawProgressLine.
        /// </summary>
        private GanttChartView _grid;
        #endregion

        #region Column Header
        /// <summary>
        /// The grid must be a GanttChartView: otherwise the cast gives null and the next line
        /// throws. The timescale is refreshed before it is read, and the top, middle and bottom
        /// tiers are stacked in that order, skipping hidden ones. Each tier row is one pixel
        /// shorter than DefaultHeaderHeight.
        /// </summary>
        public override void CreateColumnHeaderContent(C1FlexGrid grid, Border cell, CellRange range)
        {
            _grid = grid as GanttChartView;
            _grid.RefreshTimescale();
            C1GanttView gantt = _grid.View;
            Timescale timescale = gantt.Timescale;
            // Bottom alignment keeps the tier rows against the lower edge of the header when the
            // header is taller than the visible tiers together.
            var stackPanel = new StackPanel() { VerticalAlignment = VerticalAlignment.Bottom };
            if (timescale.TopTier.Visible)
            {
                StackPanel panel = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
                AppendTierCells(timescale.TopTier, panel, _grid);
                stackPanel.Children.Add(panel);
                panel.Height = gantt.DefaultHeaderHeight - 1;
            }

            if (timescale.MiddleTier.Visible)
            {
                StackPanel panel = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
                AppendTierCells(timescale.MiddleTier, panel, _grid);
                stackPanel.Children.Add(panel);
                panel.Height = gantt.DefaultHeaderHeight - 1;
            }

            if (timescale.BottomTier.Visible)
            {
                StackPanel panel = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
                AppendTierCells(timescale.BottomTier, panel, _grid);
                stackPanel.Children.Add(panel);
                panel.Height = gantt.DefaultHeaderHeight - 1;
            }

            cell.Child = stackPanel;
            cell.Padding = new System.Windows.Thickness(0);
        }

        /// <summary>
        /// Units ordered after Weeks in TimescaleUnits go to the calendar path, which asks the tier
        /// for every boundary; Weeks and finer units use fixed-length arithmetic.
        /// </summary>
        internal void AppendTierCells(ScaleTier tier, StackPanel panel, GanttChartView chartView)
        {
            if (tier.Units > TimescaleUnits.Weeks)
            {
                AppendCalendarTierCells(tier, panel, chartView);
            }
            else
            {
                AppendTimedTierCells(tier, panel, chartView);
            }
        }

        /// <summary>
        /// Walks the tier's boundaries as integer indexes, converting each span to pixels, until
        /// the cells pass the first column's width. The first cell may begin before TimescaleStart
        /// and then gets a negative left edge.
        /// </summary>
        internal void AppendCalendarTierCells(ScaleTier tier, StackPanel panel, GanttChartView chartView)
        {
            DateTime dateStart = chartView.TimescaleStart;

            int counter;
            // pointer is the tier index that holds TimescaleStart, and cellStartDate is the
            // boundary date of that index.
            int pointer = tier.GetValue(dateStart);
            DateTime cellStartDate = tier.GetDate(pointer);

            // posStart is the pixels-per-day factor used for every span below.
            double posStart = chartView.PixelsPerDay;
            double dateStartLeft = 0;
            // When TimescaleStart lies exactly on a boundary, the first cell spans Count units
            // from it. Otherwise the first cell ends one unit after the one holding the start, and
            // with Count > 1 its start moves back so it still spans Count units. The part before
            // TimescaleStart becomes a negative offset, e.g. 3 days at 10 pixels per day gives
            // -30.
            if (dateStart == cellStartDate)
            {
                counter = pointer + tier.Count;
            }
            else
            {
                counter = pointer + 1;

                if (tier.Count > 1)
                {
                    pointer = counter - tier.Count;
                    cellStartDate = tier.GetDate(pointer);
                }

                TimeSpan diff = dateStart.Subtract(cellStartDate);
                dateStartLeft -= diff.TotalDays * posStart;
            }

            // dateTimeBack keeps the first cell's start and is passed to SetLabelText as minDate;
            // dateTimeBackup is the current cell's end boundary, and posStartBackup is the first
            // cell's left offset.
            DateTime dateTimeBack = cellStartDate;
            DateTime dateTimeBackup = tier.GetDate(counter);
            double posStartBackup = dateStartLeft;
            double posWidth = chartView.Columns[0].Width.Value;

            // Each pass draws the cell from cellStartDate to dateTimeBackup. Positions are kept as
            // unrounded doubles and rounded only per cell, so one cell's right edge equals the
            // next cell's left edge and rounding does not build up along the row.
            while (dateStartLeft < posWidth)
            {
                TimeSpan cellSpan = dateTimeBackup.Subtract(cellStartDate);
                double posLength = cellSpan.TotalDays * posStart;

                if (((dateStartLeft - posStartBackup) - posLength) > posWidth)
                {
                    break;
                }

                double posDismax = posLength + dateStartLeft;
                int left = (int)Math.Round(dateStartLeft);
                int right = (int)Math.Round(posDismax);

                Border border = new Border();
                border.BorderThickness = new System.Windows.Thickness(1);
                border.BorderBrush = _grid.GridLinesBrush;
                TextBlock textBlock = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center, Foreground = _grid.View.BarBrush };
                textBlock.Foreground = chartView.ColumnHeaderForeground;
                border.Child = textBlock;
                // A cell that starts left of the chart is cut at 0, so its width is only the
                // visible part to its right edge, e.g. left = -12, right = 30 gives width 30.
                border.Width = textBlock.Width = (left < 0) ? (right) : (right - left);

                // An empty Format leaves the cell without a label, but it is still sized and
                // bordered.
                if (tier.Format.Length > 0)
                {
                    SetLabelText(cellStartDate, dateTimeBackup, tier, dateTimeBack, textBlock);
                }

                panel.Children.Add(border);

                // Moves to the next span: the old end becomes the start, and the end moves Count
                // indexes further on.
                pointer = counter;
                cellStartDate = dateTimeBackup;
                counter = counter + tier.Count;
                dateTimeBackup = tier.GetDate(counter);
                dateStartLeft = posDismax;
            }
        }

        /// <summary>
        /// Handles Minutes, Hours, Days and Weeks, the only units the second switch advances;
        /// AppendTierCells sends only Weeks and finer units here. Boundaries are counted from an
        /// anchor aligned to the unit, not from TimescaleStart.
        /// </summary>
        internal void AppendTimedTierCells(ScaleTier tier, StackPanel panel, GanttChartView chartView)
        {
            double dDismax = 0;
            DateTime dateTime = chartView.TimescaleStart;
            DateTime dateBackup = dateTime;

            TimescaleUnits units = tier.Units;
            double posStart = chartView.PixelsPerDay;
            // Hours truncate to the whole hour, Days to midnight, and Weeks to the culture's first
            // day of the week; Minutes keep TimescaleStart as the anchor.
            switch (units)
            {
                case TimescaleUnits.Hours:
                    dateBackup = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 0, 0);
                    break;
                case TimescaleUnits.Days:
                    dateBackup = dateTime.Date;
                    break;
                case TimescaleUnits.Weeks:
                    dateBackup = TimescaleHelper.GetFirstDayOfWeek(dateTime, (int)chartView.View.CultureInfo.DateTimeFormat.FirstDayOfWeek);
                    break;
            }

            // If the anchor is earlier, the first cell starts left of 0. For example, a start of
            // 10:20 with Hours at 240 pixels per day gives anchor 10:00 and offset -3.33; the
            // first cell then has left -3 and right 7, and is drawn 7 pixels wide.
            if (dateBackup < dateTime)
            {
                TimeSpan diff = dateTime.Subtract(dateBackup);
                dDismax -= diff.TotalDays * posStart;
                dateTime = dateBackup;
            }

            double count = 0;
            double posWidth = chartView.Columns[0].Width.Value;

            while (dDismax < posWidth)
            {
                DateTime start = dateTime;
                // Each boundary is the anchor plus the running unit count: Hours with Count 2
                // gives anchor +2 h, +4 h, +6 h, so each end is worked out from the anchor rather
                // than from the previous cell.
                count += tier.Count;

                switch (units)
                {
                    case TimescaleUnits.Minutes:
                        dateTime = dateBackup.AddDays(count / (24.0 * 60.0));
                        break;
                    case TimescaleUnits.Hours:
                        dateTime = dateBackup.AddDays(count / 24.0);
                        break;
                    case TimescaleUnits.Days:
                        dateTime = dateBackup.AddDays(count);
                        break;
                    case TimescaleUnits.Weeks:
                        dateTime = dateBackup.AddDays(count * 7);
                        break;
                }

                TimeSpan cellSpan = dateTime.Subtract(start);
                double posWidthDate = cellSpan.TotalDays * posStart;
                double posWidthDateMax = posWidthDate + dDismax;
                int left = (int)Math.Round(dDismax);
                int right = (int)Math.Round(posWidthDateMax);

                // Cells that end at or before the left edge add nothing visible and are skipped;
                // dDismax still advances past them.
                if (right > 0)
                {
                    Border border = new Border();
                    border.BorderThickness = new System.Windows.Thickness(0.5);
                    border.BorderBrush = _grid.GridLinesBrush;
                    TextBlock textBlock = new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Center };
                    textBlock.Foreground = _grid.View.BarBrush;
                    border.Child = textBlock;
                    border.Width = textBlock.Width = (left < 0) ? (right) : (right - left);

                    if (tier.Format.Length > 0)
                    {
                        // chartView.MinDate serves as minDate here, so Start and Middle labels
                        // that fall before it stay blank.
                        SetLabelText(start, dateTime, tier, chartView.MinDate, textBlock);
                    }

                    panel.Children.Add(border);
                }
                dDismax = posWidthDateMax;
            }
        }

        /// <summary>
        /// Sets the alignment from tier.Align (Justify and unlisted values fall back to Left unless
        /// the Range branch sets Justify), then sets the text from the cell's start and end
        /// according to tier.Instant. Tooltips use the schedule's StatusFormatString and are set
        /// only when the grid is not read-only. An Instant value not listed here leaves the text
        /// unset.
        /// </summary>
        internal void SetLabelText(DateTime start, DateTime barEndTime, ScaleTier tier, DateTime minDate, TextBlock textBlock)
        {
            switch (tier.Align)
            {
                case ScaleLabelAlignment.Left:
                    textBlock.TextAlignment = System.Windows.TextAlignment.Left;
                    break;
                case ScaleLabelAlignment.Center:
                    textBlock.TextAlignment = System.Windows.TextAlignment.Center;
                    break;
                case ScaleLabelAlignment.Right:
                    textBlock.TextAlignment = System.Windows.TextAlignment.Right;
                    break;
                default:
                    textBlock.TextAlignment = System.Windows.TextAlignment.Left;
                    break;
            }
            switch (tier.Instant)
            {
                case ScaleLabelInstant.Start:
                    // Start labels are dropped for cells that begin before minDate.
                    if (start >= minDate)
                    {
                        textBlock.Text = tier.FormatValue(start);
                        if (!_grid.IsReadOnly)
                            textBlock.ToolTip = start.ToString(_grid.View.Schedule.CalendarDisplay.StatusFormatString);
                    }
                    break;
                case ScaleLabelInstant.End:
                    barEndTime = barEndTime.AddMinutes(-1);  // to avoid displaying 0:00 instead 24:00
                    textBlock.Text = tier.FormatValue(barEndTime);
                    if (!_grid.IsReadOnly)
                        textBlock.ToolTip = barEndTime.ToString(_grid.View.Schedule.CalendarDisplay.StatusFormatString);
                    break;
                case ScaleLabelInstant.Middle:
                    // Adding half the span in ticks to start gives the midpoint, e.g. a cell from
                    // 0:00 to 2:00 is labelled 1:00; the midpoint is then checked against minDate.
                    start = start.Add(new TimeSpan(barEndTime.Subtract(start).Ticks >> 1));
                    if (start >= minDate)
                    {
                        textBlock.Text = tier.FormatValue(start);
                        if (!_grid.IsReadOnly)
                            textBlock.ToolTip = start.ToString(_grid.View.Schedule.CalendarDisplay.StatusFormatString);
                    }
                    break;
                // Range takes a minute off the end; RangeOverlapped labels the raw boundary, so
                // its end can match the next cell's start.
                case ScaleLabelInstant.Range:
                case ScaleLabelInstant.RangeOverlapped:
                    if (tier.Instant == ScaleLabelInstant.Range)
                        barEndTime = barEndTime.AddMinutes(-1);  // to avoid displaying 0:00 instead 24:00
                    string sLabel;
                    // Non-justified ranges use the localized range pattern, which falls back to
                    // "{0} - {1}" filled with start and end. The justified branch finishes with
                    // the end value as the text and Justify alignment.
                    if (tier.Align != ScaleLabelAlignment.Justify)
                    {
                        sLabel = string.Format(C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "GanttView_ScaleLabelRangeFormat", "{0} - {1}", null),
                            tier.FormatValue(start), tier.FormatValue(barEndTime));
                    }
                    else
                    {
                        if (start >= minDate)
                        {
                            textBlock.Text = tier.FormatValue(start);
                        }
                        textBlock.TextAlignment = System.Windows.TextAlignment.Justify;
                        sLabel = tier.FormatValue(barEndTime);
                    }
                    textBlock.Text = sLabel;
                    if (!_grid.IsReadOnly)
                        textBlock.ToolTip = barEndTime.ToString(_grid.View.Schedule.CalendarDisplay.StatusFormatString);
                    break;
            }
        }
        #endregion

        #region Cells
        /// <summary>
        /// Builds the chart body as one Grid: shading and vertical lines for each timescale column,
        /// with the row panel added last so bars and lines sit above the shading. If the chart is
        /// not visible, it returns before touching cell.
        /// </summary>
        public override void CreateCellContent(C1FlexGrid grid, Border cell, CellRange range)
        {
            _grid = grid as GanttChartView;
            var cellGrid = new System.Windows.Controls.Grid();
            double columnLeft = 0;
            double rowsHeight = 0;
            if (_grid.Visibility != System.Windows.Visibility.Visible) return;

            // rowsHeight is the summed height of all rows and is used as the height of every
            // shading rectangle and vertical line.
            for (int i = 0; i < _grid.Rows.Count; i++)
            {
                rowsHeight += _grid.Rows[i].ActualHeight;
            }
            int columnIndex = _grid.TimescaleStartIndex;
            DateTime date = _grid.OriginDate;
            DateTime dateBackup = date;
            DateTime dateTimeBackup = date;
            TimescaleUnits minimumUnit = _grid.MinimumUnit;
            bool isPaintedHasHline = false;
            double posInitMax = 0;

            // Today and the project start and finish are shifted half a minute later, so the
            // column that receives the line is the one whose start equals them or lies within half
            // a minute before them.
            DateTime today = DateTime.Today.AddMinutes(0.5);     // to avoid displaying 0:00 instead 24:00
            DateTime startTime = _grid.View.Project.ProjectStartAdjusted.AddMinutes(0.5);
            DateTime finishTime = _grid.View.Project.ProjectFinishAdjusted.AddMinutes(0.5);

            //draw hlines
            var hlinegrid = new TaskDragPanel(_grid);
            for (int i = 0; i < _grid.Rows.Count; i++)
            {
                var task = _grid.Rows[i].DataItem as BaseTask;

                // Rows without a task are always drawn; a task row is left out when it starts at
                // or after MaxDateOverride or finishes at or before MinDateOverride.
                if (task == null || (!(task.Start >= _grid.MaxDateOverride) && !(task.Finish <= _grid.MinDateOverride)))
                {
                    var horizontalLineGrid = new System.Windows.Controls.Grid { Height = _grid.Rows[i].ActualHeight };
                    // In WPF a Transparent background, unlike a null one, makes the whole row grid
                    // hit-testable.
                    horizontalLineGrid.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                    hlinegrid.Children.Add(horizontalLineGrid);

                    var hline = new Line();
                    hline.Stroke = _grid.GridLinesBrush;
                    hline.X1 = 0;
                    // The gridline runs along the row's bottom edge; an X2 of 99999 pixels makes
                    // it long enough for any chart width.
                    hline.X2 = 99999;
                    hline.Y1 = hline.Y2 = _grid.Rows[i].ActualHeight;
                    horizontalLineGrid.Children.Add(hline);

                    // draw normal bars, progress bars, deadline bars
                    if (task != null && !task.HideBar)
                    {
                        TaskBar bar = new TaskBar(task, _grid.View.ReadOnly);
                        bar.Draw(_grid, _grid.Rows[i], horizontalLineGrid);
                        bar.DrawProgressBar(_grid, _grid.Rows[i], horizontalLineGrid);
                        bar.DrawDeadline(_grid, horizontalLineGrid);
                    }

                    // draw progress lines
                    DrawProgressLine(horizontalLineGrid, task, i);
                    _grid.ChartLayout.BuildLinkSegments();

                    // Paint the link line
                    if (_grid.View.ShowLinks && i < _grid.Rows.Count)
                        _grid.ChartLayout.DrawLinks(i, horizontalLineGrid);
                }
            }
            // Each pass covers the column from dateTimeBackup to date. columnIndex is incremented
            // before use, so the first end is at index TimescaleStartIndex + 1 while the first
            // start is OriginDate. For example, Days with index 3 gives OriginDate to +4 days,
            // then +5 and +6, each one day wide.
            while (columnLeft < _grid.Columns[0].Width.Value)
            {
                columnIndex++;
                if (minimumUnit > TimescaleUnits.Weeks)
                {
                    // Coarser units take boundaries from the dominant tier when there is one, and
                    // otherwise from TimescaleHelper by index.
                    if (_grid.DominantTier != null)
                        date = _grid.DominantTier.GetDate(columnIndex);
                    else
                        date = TimescaleHelper.GetTierItem(minimumUnit, columnIndex);
                }
                else
                {
                    switch (minimumUnit)
                    {
                        case TimescaleUnits.Minutes:
                            date = dateBackup.AddDays(columnIndex / (24.0 * 60.0));
                            break;
                        case TimescaleUnits.Hours:
                            date = dateBackup.AddDays(columnIndex / 24.0);
                            break;
                        case TimescaleUnits.Days:
                            date = dateBackup.AddDays(columnIndex);
                            break;
                        case TimescaleUnits.Weeks:
                            date = dateBackup.AddDays(columnIndex * 7);
                            break;
                        default:
                            date = dateTimeBackup;
                            break;
                    }
                }
                TimeSpan diff = date.Subtract(dateTimeBackup);
                // posLeft is this column's pixel width (its day span times PixelsPerDay), and
                // posDelta is its right edge.
                double posLeft = diff.TotalDays * _grid.PixelsPerDay;
                if (((columnLeft - posInitMax) - posLeft) > _grid.Columns[0].Width.Value)
                {
                    break;
                }
                double posDelta = posLeft + columnLeft;
                int left = (int)Math.Round(columnLeft);
                int right = (int)Math.Round(posDelta);

                #region Paint Shading
                // PaintDay is raised for every column, including those left of the view, with the
                // date of the column start and the task of the range's first row. A BackColor set
                // by a handler shades the full column height.
                var tempTask = _grid.Rows[range.Row].DataItem as C1.GanttView.BaseTask;
                var e = new C1.WPF.GanttView.PaintDayEventArgs() { Date = dateTimeBackup.Date, Task = tempTask };
                _grid.View.OnPaintDay(e);       // OnPaintDay Event

                if (e.BackColor.HasValue)
                    cellGrid.Children.Add(createMirBorder((right - left), rowsHeight, new System.Windows.Thickness(left - 1, 0, 0, 0), e.BackColor.Value));
                #endregion

                // Columns ending at or before the left edge get no nonworking shading or lines.
                if (right > 0)
                {
                    #region Paint Nonworking Time
                    if (_grid.View.ShowNonworkingTime)
                    {
                        bool isNonworkingDate;
                        // DirtyDates caches the nonworking result by column start, so
                        // Schedule.IsNonworking runs only on a cache miss.
                        if (!_grid.DirtyDates.TryGetValue(dateTimeBackup, out isNonworkingDate))
                        {
                            isNonworkingDate = _grid.View.Schedule.IsNonworking(dateTimeBackup, date);
                            _grid.DirtyDates[dateTimeBackup] = isNonworkingDate;
                        }
                        if (isNonworkingDate == false)
                        {
                            isPaintedHasHline = false;
                        }
                        else
                        {
                            // A BackColor from PaintDay takes the place of NonworkingTimeColor.
                            var shadeColor = e.BackColor.HasValue ? e.BackColor.Value : _grid.View.NonworkingTimeColor;
                            var rectangleNonWorkingMir = createMirBorder((right - left), rowsHeight, new System.Windows.Thickness(left - 1, 0, 0, 0), shadeColor);
                            cellGrid.Children.Add(rectangleNonWorkingMir);
                            // isPaintedHasHline is true when the previous column was shaded as
                            // nonworking. Between two such columns, when minimumUnit is Days or
                            // lower in TimescaleUnits, the rectangle moves one pixel right and
                            // loses one pixel of width, leaving a one-pixel gap at its left. This
                            // happens at every column for Days, and for other units only where the
                            // column starts within half a minute of midnight.
                            if (isPaintedHasHline && left > 0 && minimumUnit <= TimescaleUnits.Days && (rectangleNonWorkingMir.Width > 1))
                            {
                                DateTime dateClone = dateTimeBackup.AddMinutes(0.5);
                                if (minimumUnit == TimescaleUnits.Days || (int)dateClone.TimeOfDay.TotalMinutes == 0)
                                {
                                    rectangleNonWorkingMir.Margin = new System.Windows.Thickness(left, 0, 0, 0);
                                    rectangleNonWorkingMir.Width -= 1;
                                }
                            }
                            isPaintedHasHline = true;
                        }
                    }
                    #endregion

                    #region Paint Today & Startfinish Line
                    // The today line is drawn one pixel left of the edge of the column that holds
                    // today, like the shading, and only when that edge is right of 0.
                    if (_grid.View.ShowToday && left > 0 && dateTimeBackup <= today && date > today)
                    {
                        var today_line = new Line();
                        today_line.Stroke = new SolidColorBrush(_grid.View.TodayLineColor);
                        today_line.X1 = today_line.X2 = left - 1;
                        today_line.Y1 = 0;
                        today_line.Y2 = rowsHeight;
                        today_line.StrokeThickness = 0.5;
                        cellGrid.Children.Add(today_line);
                    }

                    if (_grid.View.ShowStartFinish && left > 0)
                    {
                        // Uses the same containment test for the project start and finish, drawing
                        // one dashed line at each column whose span contains either.
                        if ((dateTimeBackup <= startTime && date > startTime) || dateTimeBackup <= finishTime && date > finishTime)
                        {
                            var startFinish_line = new Line();
                            startFinish_line.Stroke = new SolidColorBrush(_grid.View.StartFinishLineColor);
                            startFinish_line.X1 = startFinish_line.X2 = left - 1;
                            startFinish_line.Y1 = 0;
                            startFinish_line.Y2 = rowsHeight;
                            startFinish_line.StrokeThickness = 0.5;
                            startFinish_line.StrokeDashArray = new System.Windows.Media.DoubleCollection(new List<double> { 4, 4 });
                            cellGrid.Children.Add(startFinish_line);
                        }
                    }

                    #endregion
                }

                // The next column starts at this column's unrounded right edge.
                columnLeft = posDelta;
                dateTimeBackup = date;
            }
            cellGrid.Children.Add(hlinegrid);

            cell.Child = cellGrid;
            cell.Padding = new System.Windows.Thickness(0);
        }

        /// <summary>
        /// The rectangle is left-aligned in the Grid and placed by Margin.Left, which acts as its x
        /// offset; it spans the given height from the top.
        /// </summary>
        private System.Windows.Shapes.Rectangle createMirBorder(double width, double height, System.Windows.Thickness thickness, Color color)
        {
            System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle();
            rectangle.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            rectangle.Margin = thickness;
            rectangle.Width = width;
            rectangle.Height = height;
            rectangle.Fill = new SolidColorBrush(color);
            return rectangle;
        }

        /// <summary>
        /// Adds nothing when the progress line is hidden, the task is null or its bar is hidden.
        /// Otherwise it draws a line at the status date, bent to the completion point for manual or
        /// auto tasks that are started but not finished.
        /// </summary>
        private void DrawProgressLine(System.Windows.Controls.Grid grid, C1.GanttView.BaseTask task, int row)
        {
            if (_grid.View.ProgressLine.Visible && task != null)
            {
                C1.GanttView.ProgressLine progressLine = _grid.View.ProgressLine;
                var statusDate = progressLine.StatusDate ?? DateTime.Today;

                Line progressLineRectangle = new Line();
                progressLineRectangle.IsHitTestVisible = false;
                progressLineRectangle.StrokeThickness = 2;
                progressLineRectangle.StrokeDashCap = PenLineCap.Round;
                Color lineColor = progressLine.LineColor, pointColor = progressLine.PointColor;
                // With antialiasing, both colors get alpha 153 (60%); otherwise they are opaque.
                lineColor.A = pointColor.A = progressLine.UseAntialiasing ? (byte)153 : (byte)255;

                // Dash arrays are in stroke-thickness units, so with thickness 2 a {2,2} dash is 4
                // pixels on and 4 off. None keeps the line but makes it transparent, and other
                // styles leave the solid default.
                switch (progressLine.LineStyle)
                {
                    case ProgressLineStyle.None:
                        lineColor = Colors.Transparent;
                        break;
                    case ProgressLineStyle.Dash:
                        progressLineRectangle.StrokeDashArray = new DoubleCollection() { 2, 2 };
                        break;
                    case ProgressLineStyle.Dot:
                        progressLineRectangle.StrokeDashArray = new DoubleCollection() { 0, 2 };
                        break;
                    case ProgressLineStyle.DashDot:
                        progressLineRectangle.StrokeDashArray = new DoubleCollection() { 2, 2, 0, 2 };
                        break;
                    case ProgressLineStyle.DashDotDot:
                        progressLineRectangle.StrokeDashArray = new DoubleCollection() { 2, 2, 0, 2, 0, 2 };
                        break;
                }
                progressLineRectangle.Stroke = new SolidColorBrush(lineColor);
                
                progressLineRectangle.X1 = _grid.GetPixelOffset(statusDate);
                progressLineRectangle.Y1 = 0;

                if (!task.HideBar)
                {
                    bool hasIntersection = false;
                    double intersectionPosX = -1;
                    BarType barType = task.GetBarType();
                    if (barType == BarType.ManualTask || barType == BarType.AutoTask)
                    {
                        // The line bends when the task has started (some progress, or Start before
                        // the status date) and is not done (under 100%, or Finish after the status
                        // date). A complete task bends to its Finish, and others to Start plus the
                        // completed width: status at x 200, start at 100 and completed 40 give
                        // 200,0 to 140,mid to 200,bottom.
                        if (task.PercentComplete > 0 || task.Start.Value < statusDate)
                        {
                            if (task.PercentComplete < 1 || task.Finish.Value > statusDate)
                            {
                                hasIntersection = true;
                                if (task.PercentComplete == 1)
                                {
                                    intersectionPosX = _grid.GetPixelOffset(task.Finish.Value);
                                }
                                else
                                {
                                    intersectionPosX = _grid.GetPixelOffset(task.Start.Value) + _grid.GetCompletedWidth(_grid.Rows[row], task, barType);
                                }
                            }
                        }
                    }
                    if (hasIntersection)
                    {
                        progressLineRectangle.X2 = intersectionPosX;
                        progressLineRectangle.Y2 = _grid.Rows[row].ActualHeight / 2;
                        grid.Children.Add(progressLineRectangle);

                        Line otherPart = new Line();
                        otherPart.Stroke = progressLineRectangle.Stroke;
                        otherPart.StrokeDashCap = PenLineCap.Round;
                        // The dash pattern is copied to the lower half only when it is not empty.
                        if (progressLineRectangle.StrokeDashArray.Count != 0)
                        {
                            otherPart.StrokeDashArray = progressLineRectangle.StrokeDashArray;
                        }
                        otherPart.StrokeThickness = progressLineRectangle.StrokeThickness;
                        otherPart.X1 = progressLineRectangle.X2;
                        otherPart.Y1 = progressLineRectangle.Y2;
                        otherPart.X2 = progressLineRectangle.X1;
                        otherPart.Y2 = _grid.Rows[row].ActualHeight;
                        otherPart.IsHitTestVisible = false;
                        grid.Children.Add(otherPart);

                        // The marker is the point-shape bitmap tinted with pointColor, centred on
                        // the bend by shifting its margin left by half its width, and centred
                        // vertically in the row.
                        WriteableBitmap target_img = TimescaleHelper.ColorizeBitmap(GanttBarResources.ShapeBitmaps[progressLine.PointShape], pointColor);

                        Image img = new Image();
                        img.Stretch = System.Windows.Media.Stretch.Uniform;
                        img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        img.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        img.Source = target_img;
                        img.Width = target_img.Width;
                        img.Height = target_img.Height;
                        img.Margin = new System.Windows.Thickness(progressLineRectangle.X2 - target_img.Width / 2, 0, 0, 0);
                        img.IsHitTestVisible = false;
                        grid.Children.Add(img);
                        // Returns so that the straight line below is not added as well.
                        return;
                    }

                    // Without a bend, the line is a straight vertical at the status date from the
                    // row's top to its bottom.
                    progressLineRectangle.X2 = _grid.GetPixelOffset(statusDate);
                    progressLineRectangle.Y2 = _grid.Rows[row].ActualHeight;
                    grid.Children.Add(progressLineRectangle);
                }
            }
        }
        #endregion            


        #region Cell Editor
        public override FrameworkElement CreateCellEditor(C1.WPF.FlexGrid.C1FlexGrid grid, CellType cellType, C1.WPF.FlexGrid.CellRange range)
        {
            return null;    //No cell editor created in GanttView
        }
        #endregion
    }
}
