using System.Collections.Generic;
using System.Windows.Controls;

namespace C1.WPF.ExpressionEditor
{
	/// <summary>
	/// The expression editor controls attached to a control that supports expressions.
	/// </summary>
	public class ExpressionEditorCollection : List<Control>
	{
	}
}
