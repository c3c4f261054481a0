/// <summary>
/// Holds a script node and a boolean flag. Both are set once by the constructor and are exposed
/// read-only.
/// </summary>
internal class CompiledExpression
{
	private ScriptNode operand;
	private bool flagged;

	public CompiledExpression(ScriptNode node, bool flag)
	{
		operand = node;
		flagged = flag;
	}

	public ScriptNode Operand
	{
		get { return operand; }
	}

	public bool IsFlagged
	{
		get { return flagged; }
	}
}
