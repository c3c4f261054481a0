/// <summary>
/// An object that holds a value the script engine reads.
/// </summary>
internal interface ValueHolder
{
    object GetValue();
}

/// <summary>
/// A value that a script assigns through its existing instance.
/// </summary>
internal interface IScriptValue
{
    void SetValue(object value, ScriptEvaluator evaluator);
}

/// <summary>
/// An object that a script calls with arguments, or reads as a value.
/// </summary>
internal interface ScriptCallable
{
    object Bind(ScriptEvaluator context, object thisValue, params object[] parameters);
    object ToDisplayText();
}

/// <summary>
/// The names a calling script context adds to the report's names.
/// </summary>
internal interface IReportScriptContext
{
    bool IsNameDefined(string name);
    object GetObjectByName(string name);
}

/// <summary>
/// A section or column group that lays out in the report's flow.
/// </summary>
internal interface FlowItem
{
    int Index { get; set; }
    int Count { get; set; }
    void Render2(C1.WPF.FlexReport.C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom);
    void SetWidth(double width);
}

/// <summary>
/// A field that lays its fragments out on the report's pages.
/// </summary>
internal interface PageRenderer
{
    C1.WPF.FlexReport.C1FlexReport ParentReport { get; }
    bool ShouldRtl { get; }
    void AddBookmark(C1.WPF.FlexReport.BookmarkInfo bookmark);
    void AddFragment(LayoutElement fragment);
    void NewPageFragment();
}
