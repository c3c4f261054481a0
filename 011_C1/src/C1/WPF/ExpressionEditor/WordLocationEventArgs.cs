namespace C1.WPF.ExpressionEditor
{
	/// <summary>
	/// Provides data for word events that carry a location.
	/// </summary>
	public class WordLocationEventArgs : WordEventArgs
	{
	}
}
