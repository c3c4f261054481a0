/// <summary>
/// Creates an aggregate bound to the script context that evaluates it.
/// </summary>
internal delegate AggregateCalculator AggregateFactory(ReportScriptContext context);
