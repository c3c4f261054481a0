using System.Collections;
using System.Collections.Generic;

namespace C1.WPF.ExpressionEditor
{
	/// <summary>
	/// Interface to be implemented to support expressions in control.
	/// </summary>
	public interface ISupportExpressions
	{
		/// <summary>
		/// Sets the cell value for supplied row index and column name.
		/// </summary>
		/// <param name="row">Row index</param>
		/// <param name="colName">Column name</param>
		/// <param name="value">Value of the column</param>
		void SetCellValue(int row, string colName, object value);
		/// <summary>
		/// Gets or set the collection of items.
		/// </summary>
		IEnumerable ItemsSource { get; set; }
		/// <summary>
		/// Gets the collection of expression editors.
		/// </summary>
		ExpressionEditorCollection ExpressionEditors { get; }
	}
}
