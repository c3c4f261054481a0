/*
 * Gives scripts the report's page count. Bind returns this same object, so the count is read from
 * Pages each time GetValue runs rather than when it is bound.
 */
using C1.WPF.FlexReport;
using C1.WPF.Document;

internal class PagesCountValue : ValueHolder, ScriptCallable
{
	private C1FlexReport thisReport;

	public PagesCountValue(C1FlexReport rep)
	{
		thisReport = rep;
	}


	public object ToDisplayText()
	{
		return "{Pages}";
	}

	public object Bind(ScriptEvaluator context, object thisValue, params object[] parameters)
	{
		return this;
	}

	public object GetValue()
	{
		return thisReport.Pages.Count;
	}
}
