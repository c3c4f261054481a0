/*
 * Exposes the report's current page to scripts as a value that can be read and set. Through Bind
 * it also gives a holder that reads the page number of the fragment where the value is shown.
 */
using System;
using C1.WPF.FlexReport.ScriptEngine;
using C1.WPF.FlexReport;
using C1.WPF.Document;

internal class PageNumberValue : IScriptValue, ValueHolder, ScriptCallable
{
	private C1FlexReport thisReport;

	public PageNumberValue(C1FlexReport rep)
	{
		thisReport = rep;
	}

	public object ToDisplayText()
	{
		return "{Page}";
	}

	public object Bind(ScriptEvaluator context, object thisValue, params object[] parameters)
	{
		PageBinding callParams = (PageBinding)thisValue;
		return new PageNumberItem(){Fragment = callParams.Fragment};
	}

	public object GetValue()
	{
		return thisReport.Page;
	}

	public void SetValue(object val, ScriptEvaluator context)
	{
		double p;
		// A non-numeric value throws ArgumentException. A number is truncated, so 3.9 sets page 3.
		if (!context.TryGetDouble(val, false, out p))
		{
			throw new ArgumentException(string.Format(Strings.ScriptEngineInvalidValueNotNumber, ScriptEvaluator.DescribeValue(val)));
		}
		thisReport.Page = (int)p;
	}

	private class PageNumberItem : ValueHolder
	{
		public RenderFragment Fragment;
		public object GetValue()
		{
			// Gives -1 while the fragment or its page is absent.
			if (Fragment == null || Fragment.Page == null)
				return -1;
			return Fragment.Page.PageNo;
		}
	}
}
