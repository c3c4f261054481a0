/*
 * Resolves script names first in an optional report script context, then in the base
 * ExpressionCompiler, and takes its Report from that base.
 */
using C1.WPF.FlexReport;
using C1.WPF.Document;

internal class ReportScopeResolver : ReportScriptContext
{
	private ExpressionCompiler baseContext;
	private IReportScriptContext scriptContext;

	public ReportScopeResolver(ExpressionCompiler baseContext, IReportScriptContext reportScriptContext)
	{
		this.baseContext = baseContext;
		scriptContext = reportScriptContext;
	}

	public override object LookupValue(string variableName)
	{
		// A name defined there whose object is null falls back to the base context.
		if (scriptContext != null && scriptContext.IsNameDefined(variableName))
		{
			object o = scriptContext.GetObjectByName(variableName);
			if (o != null)
				return o;
		}
		return baseContext.LookupValue(variableName);
	}

	public override C1FlexReport Report
	{
		get { return baseContext.Report; }
	}
}
