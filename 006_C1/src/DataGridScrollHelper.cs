using System;
using System.Linq;
using mswc = System.Windows.Controls;

using C1.Data.DataSource;
using mswcp = System.Windows.Controls.Primitives;
using mswd = System.Windows;
using cmData = C1.Data.Util;


internal class DataGridScrollHelper
{
	/// <summary>
	/// Get the scrolling range and scroll position.
	/// </summary>
	/// <param name="cvs">
	/// The client view source. it be null, when the cvs is not set yet.
	/// </param>
	/// <param name="grid">
	/// The data grid.
	/// </param>
	/// <param name="scrollBar">
	/// The vertical scroll bar of the grid.
	/// </param>
	/// <param name="fastScrollPosition">
	/// Returns a approximate scrolling position.
	/// </param>
	/// <param name="fastScrollRange">
	/// Return a approximate scrolling range.
	/// </param>
	/// <returns>
	/// If can calculate the scrolling range, then return true; otherwise, return false;
	/// </returns>
	internal bool TryGetScrollRange(C1.Data.DataSource.ClientViewSource cvs, mswc.DataGrid grid, System.Windows.Controls.Primitives.ScrollBar scrollBar, out int fastScrollPosition, out int fastScrollRange)
	{
		// Both outputs stay -1 whenever the method returns false.
		fastScrollPosition = fastScrollRange = -1;
		if (!C1.Data.Util.ControlUtil.IsAlive(grid))
			return false;

		// A dead scroll bar is treated as absent so the height-based estimate can still be used.
		if (!C1.Data.Util.ControlUtil.IsAlive(scrollBar))
			scrollBar = null;

		// Exact path: needs rows and a scroll bar whose Maximum is positive.
		if (grid.Items.Count > 0 && scrollBar != null && scrollBar.Maximum > 0.0)
		{ // can get position and range
			fastScrollPosition = (int)scrollBar.Value;
			// Range is the gap between row count and scroll maximum, e.g. 100 items with Maximum
			// 80 gives 20; Abs keeps it non-negative.
			fastScrollRange = Math.Abs(grid.Items.Count - (int)scrollBar.Maximum);
			return true;
		}

		// The height estimate only holds at the top, so a scrolled bar with no usable Maximum
		// yields false.
		if (scrollBar == null || scrollBar.Value == 0.0)
		{ // can get a approximate position
			if (CalculateFastRangeFromHeight(grid, out fastScrollRange))
			{
				fastScrollPosition = 0;
				return true;
			}
			
		}
		return false;
	}
	/// <summary>
	/// Check the value is a positive number.
	/// </summary>
	/// <param name="val">The value need to check.</param>
	/// <returns>If it <paramref name="val"/> less than 1 or NaN, then return true; otherwise, false.</returns>
	static bool IsNotPositive(double val)
	{
		// Values below 1, including zero and negatives, count as unusable sizes.
		return double.IsNaN(val) || val < 1;
	}

	/// <summary>
	/// Calculate Range from height of DataGrid, RowHeight and ActualHeight.
	/// </summary>
	/// <param name="grid">Calculate range for this DataGrid.</param>
	/// <param name="outFastScrollRange">Returned scrolling range.</param>
	/// <returns>If can calculate a approximate range, then return true; otherwise, return false.</returns>

	bool CalculateFastRangeFromHeight(mswc.DataGrid grid, out int outFastScrollRange)
	{
		outFastScrollRange = -1;
		if (!C1.Data.Util.ControlUtil.IsAlive(grid))
			return false;

		// ActualHeight is 0 or NaN before layout, so the declared Height is tried next.
		double gridHeight = grid.ActualHeight;
		if (IsNotPositive(gridHeight))
			gridHeight = grid.Height;
		if (IsNotPositive(gridHeight))
			return false;


		double rowHeight = grid.RowHeight;
		// Falls back to the RowHeight metadata default for this grid type, then to 10.
		if (IsNotPositive(rowHeight))
			rowHeight = (double)mswc.DataGrid.RowHeightProperty.GetMetadata(grid.GetType()).DefaultValue;
		if (IsNotPositive(rowHeight))
			rowHeight = 10;

		// Rows that fit plus 3 of slack, e.g. height 200 and row height 25 gives 8 + 3 = 11.
		outFastScrollRange = (int)(gridHeight / rowHeight) + 3;

		return true;
	}
}
