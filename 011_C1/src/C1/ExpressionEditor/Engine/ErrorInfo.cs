namespace C1.ExpressionEditor.Engine
{
	/// <summary>
	/// One error that an engine reports from GetErrors.
	/// </summary>
	public class ErrorInfo
	{
	}
}
