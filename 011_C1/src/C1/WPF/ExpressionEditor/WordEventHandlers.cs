namespace C1.WPF.ExpressionEditor
{
	/// <summary>
	/// Represents the method that handles word events.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">The event data.</param>
	public delegate void WordEventHandler(object sender, WordEventArgs e);

	/// <summary>
	/// Represents the method that handles word events carrying a location.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">The event data.</param>
	public delegate void WordLocationEventHandler(object sender, WordLocationEventArgs e);
}
