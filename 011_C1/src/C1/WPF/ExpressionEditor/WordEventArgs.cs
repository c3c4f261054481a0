using System;

namespace C1.WPF.ExpressionEditor
{
	/// <summary>
	/// Provides data for word events.
	/// </summary>
	public class WordEventArgs : EventArgs
	{
	}
}
