using System;
using C1.WPF.FlexGrid;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// Keeps the task grid and the chart in step: the chart rows take the grid rows' heights and
    /// visibility, and a change of the selected row is reported once.
    /// </summary>
    internal class RowHeightSync
    {
        private readonly C1GanttView _view;
        private int _selectedRow = -1;

        public RowHeightSync(C1GanttView view)
        {
            _view = view;
            _view.Grid.SelectionChanged += OnGridSelectionChanged;
        }

        /// <summary>
        /// Occurs when the selection moves to another row.
        /// </summary>
        public event EventHandler SelectedTaskChanged;

        private void OnGridSelectionChanged(object sender, CellRangeEventArgs e)
        {
            SyncRows();
            if (e.CellRange.Row != _selectedRow)
            {
                _selectedRow = e.CellRange.Row;
                SelectedTaskChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies each grid row's height and visibility to the chart row beside it.
        /// </summary>
        internal void SyncRows()
        {
            var gridRows = _view.Grid.Rows;
            var chartRows = _view.Chart.Rows;
            for (int i = 0; i < gridRows.Count && i < chartRows.Count; i++)
            {
                chartRows[i].Height = gridRows[i].Height;
                chartRows[i].Visible = gridRows[i].Visible;
            }
        }
    }
}
