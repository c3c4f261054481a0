using C1.WPF.FlexReport;
using C1.WPF.Document;

internal class ExpressionCompiler : ReportScriptContext
{
	internal const string PageKey = "page";
	internal const string PagesKey = "pages";
	internal const string GroupPageKey = "grouppage";
	internal const string GroupPagesKey = "grouppages";
	internal const string DataSourcesKey = "datasources";
	internal const string GroupValueKey = "groupvalue";
	internal const string GroupRowKey = "grouprow";
	internal const string GroupRowCountKey = "grouprowcount";
	private C1FlexReport thisReport;

	internal ExpressionCompiler(C1FlexReport report)
	{
		thisReport = report;
	}

	/// <summary>
	/// Lookup order: reserved keywords first, then unbound fields, sections, groups, parameters and
	/// data sources. The first match wins, so a field named "page" is hidden by the keyword, and a
	/// section hides a group of the same name. Page and Pages use RootReport, so inside a
	/// sub-report they count the whole document. Group values use this report.
	/// </summary>
	protected override object ResolveName(string templateName)
	{
		if (ScriptEvaluator.CompareNames(templateName, DataSourcesKey) == 0)
			return Report.DataSources;
		if (ScriptEvaluator.CompareNames(templateName, PageKey) == 0)
			return new PageNumberValue(Report.RootReport);
		if (ScriptEvaluator.CompareNames(templateName, PagesKey) == 0)
			return new PagesCountValue(Report.RootReport);
		if (ScriptEvaluator.CompareNames(templateName, GroupPageKey) == 0)
			return new GroupPageByFirst(Report);
		if (ScriptEvaluator.CompareNames(templateName, GroupPagesKey) == 0)
			return new GroupPagesValue(Report);
		if (ScriptEvaluator.CompareNames(templateName, GroupRowKey) == 0)
			return new GroupRowNumber(this);
		if (ScriptEvaluator.CompareNames(templateName, GroupRowCountKey) == 0)
			return new GroupCount(this);
		if (ScriptEvaluator.CompareNames(templateName, GroupValueKey) == 0)
			return new GroupValue(this);
		foreach (FieldBase field in thisReport.UnboundFields)
		{
			if (ScriptEvaluator.CompareNames(field.Name, templateName) == 0)
			{
				return field;
			}
		}
		foreach (Section sec in thisReport.Sections)
		{
			if (ScriptEvaluator.CompareNames(sec.Name, templateName) == 0)
				return sec;
		}
		foreach (Group gr in thisReport.Groups)
		{
			if (ScriptEvaluator.CompareNames(gr.Name, templateName) == 0)
				return gr;
		}
		foreach (ReportParameter param in thisReport.Parameters)
		{
			if (ScriptEvaluator.CompareNames(param.Name, templateName) == 0)
				return param;
		}
		foreach (DataSource ds in thisReport.DataSources)
		{
			if (ScriptEvaluator.CompareNames(ds.Name, templateName) == 0)
				return ds;
		}

		return base.ResolveName(templateName);
	}

	public override C1FlexReport Report
	{
		get { return thisReport; }
	}

	/// <summary>
	/// Prepares the context for a rendering: names resolved while the data was opened are resolved again.
	/// </summary>
	internal void Initialize()
	{
		Values.Clear();
	}

	/// <summary>
	/// Binds a page-dependent expression to the place its value is shown, so that its page values (Page,
	/// Pages, group pages) are taken from that place once the pages are known. The expression is bound only
	/// when it depends on the page; <paramref name="pageFormat"/> gets no special page format.
	/// </summary>
	internal bool BindDeferred(ScriptNode node, PageBinding binding, ScriptEvaluator evaluator, out string pageFormat)
	{
		pageFormat = null;
		if (node == null)
		{
			return false;
		}
		ValueConverter previous = evaluator.Host;
		try
		{
			evaluator.Host = this;
			node.SetContext(binding, evaluator);
		}
		finally
		{
			evaluator.Host = previous;
		}
		return true;
	}
}
