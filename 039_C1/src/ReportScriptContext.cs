/*
 * Acts as the script evaluator's host for one report: it resolves identifiers, tracks the stack of
 * data scopes being iterated, and wraps parsing, evaluation and script execution. Every wrapper
 * sets Converter.Host to this context for the call and restores the previous host in finally, so
 * nested work in other contexts unwinds correctly. Failures are unwrapped from
 * TargetInvocationException and passed to Report.OnReportError together with the result of
 * ShouldReportScriptErrors. Resolved names are cached until ResetState, and ParseExpression uses
 * _dependsOnPage to record whether resolving the expression's names met a ScriptCallable.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using C1.WPF.FlexReport;

internal abstract class ReportScriptContext : ValueConverter
{
    // child nodes
    internal const string ReportKey = "report";
    internal const string ParametersKey = "parameters";

    //---------------------------------------------------------------------

    public abstract C1FlexReport Report { get; }
    /// <summary>
    /// Top of the scope stack; earlier scopes are reached through the Parent links set by
    /// PushScope.
    /// </summary>
    private DataScope _dataScope;
    /// <summary>
    /// Identifier-to-object cache filled by LookupValue and exposed as Values; data fields and
    /// objects found in parent reports are not stored here.
    /// </summary>
    private Dictionary<string, object> _cache = new Dictionary<string, object>();
    /// <summary>
    /// Cleared by ParseExpression before parsing and set by LookupValue when a resolved name is a
    /// ScriptCallable, so it reflects only the names met during that parse.
    /// </summary>
    private bool _dependsOnPage;

    // Returns true if errors during script execution, as well as similar errors/warnings should be reported
    private bool ShouldReportScriptErrors()
    {
        // errors are reported unless every report in the parent chain ignores script errors
        for (C1FlexReport current = Report; current != null; current = current.ParentReport)
        {
            // One report in the chain that does not ignore errors is enough: a child that ignores
            // them, under a parent that does not, still reports.
            if (!current.IgnoreScriptErrors)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resolves in this order: report, parameters, aggregate names, then the report's script
    /// objects. A null result lets LookupValue try the parent reports.
    /// </summary>
    protected virtual object ResolveName(string iden)
    {
        if (ScriptEvaluator.CompareNames(iden, ReportKey) == 0) return this.Report;
        if (ScriptEvaluator.CompareNames(iden, ParametersKey) == 0) return this.Report.Parameters;
        foreach (AggregateFunctionInfo aggregate in AggregateFunctionInfo.AllFunctions)
        {
            if (ScriptEvaluator.CompareNames(aggregate.Name, iden) == 0)
            {
                // Each match builds a new calculator bound to the current host, which the wrappers
                // here set to this context; LookupValue caches it, so the identifier keeps
                // resolving to the same calculator until ResetState.
                return aggregate.Factory((ReportScriptContext)Converter.Host);
            }
        }
        object dataField = this.Report.FindScriptObject(iden);
        if (dataField != null) return dataField;
        return null;

    }

    // Push current data scope, set new one.
    public void PushScope(DataScope e)
    {
        // Links the new scope to the previous top; each push must be undone by a PopScope in
        // reverse order.
        e.Parent = _dataScope;
        _dataScope = e;
    }

    // Pop data scope
    public void PopScope()
    {
        // Requires a pushed scope: with an empty stack, _dataScope is null and this line throws.
        // The popped scope's Parent is cleared so it no longer links to the rest of the chain.
        DataScope s = _dataScope.Parent;
        _dataScope.Parent = null;
        _dataScope = s;
    }

    /// <summary>
    /// Swaps the whole current scope without touching Parent links and returns the old one so the
    /// caller can put it back.
    /// </summary>
    public DataScope ReplaceScope(DataScope scope)
    {
        DataScope s = _dataScope;
        _dataScope = scope;
        return s;

    }        // Clear any state.

    /// <summary>
    /// Drops the cached names so later lookups resolve again, and forgets the scope stack.
    /// </summary>
    public virtual void ResetState()
    {
        _cache.Clear();
        _dataScope = null;
    }        // Parse expression, creates a parse tree.

    public CompiledExpression ParseExpression(string se)
    {
        if (string.IsNullOrEmpty(se))
        {
            return null;
        }
        ValueConverter previousHost = Converter.Host;
        try
        {
            Converter.Host = this;
            // Reset before parsing so only lookups made by this parse can set it.
            _dependsOnPage = false;
            return new CompiledExpression(Converter.ParseText(new LabeledIdentifier(se)), _dependsOnPage);
        }
        catch (Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            Report.OnReportError(new ArgumentException(string.Format(Strings.ScriptEngineExceptionParseExpression, se, ex.Message), ex), ShouldReportScriptErrors());
        }
        finally
        {
            Converter.Host = previousHost;
        }
        // Reached only after a parse failure has been reported.
        return null;
    }        // Executes expression tree 'e' and returns result into V.

    /// <summary>
    /// The out string receives the formatted value; it stays null when evaluation
    /// fails, since that failure is swallowed.
    /// </summary>
    public bool TryEvaluateToString(ScriptNode e, object V, ScriptEvaluator ownerParser, out string formattedValue)
    {
        formattedValue = null;
        ValueConverter previousHost = Converter.Host;
        try
        {
            Converter.Host = this;
            // Explicit is forced on for this evaluation and restored in the inner finally, even
            // when evaluation throws.
            bool wasExplicit = Converter.Explicit;
            try
            {
                Converter.Explicit = true;
                object value = e.Evaluate();
                formattedValue = FormatValue(value);
            }
            catch { }
            finally { Converter.Explicit = wasExplicit; }
            // Runs even when evaluation or formatting failed, so the method then returns true with
            // formattedValue null; only an exception from SetContext or from the host change
            // reaches the outer catch.
            e.SetContext(V, ownerParser);
            return true;
        }
        catch (Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            Report.OnReportError(new ArgumentException(string.Format(Strings.ScriptEngineExceptionEvaluateExpression, e.Label, ex.Message), ex), ShouldReportScriptErrors());
        }
        finally
        {
            Converter.Host = previousHost;
        }
        return false;
    }        // Evaluates expression tree 'e' into vobj; on failure vobj is set to V.

    public bool TryEvaluate(ScriptNode e, object V, out object vobj)
    {
        ValueConverter previousHost = Converter.Host;
        try
        {
            Converter.Host = this;
            vobj = e.Evaluate();
            return true;
        }
        catch (Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            Report.OnReportError(new ArgumentException(string.Format(Strings.ScriptEngineExceptionEvaluateExpression, e.Label, ex.Message), ex), ShouldReportScriptErrors());
        }
        finally
        {
            Converter.Host = previousHost;
        }
        // V is the fallback handed back when evaluation throws.
        vobj = V;
        return false;
    }        // Evaluate an expression in the context of this object.

    /// <summary>
    /// Falls back to V both when evaluation fails and when the result does not convert to a
    /// boolean.
    /// </summary>
    public bool EvaluateBoolean(ScriptNode e, bool V)
    {
        object vo;
        if (!this.TryEvaluate(e, V, out vo))
        {
            return V;
        }
        bool result;
        if (!ValueConverter.TryToBoolean(vo, out result))
        {
            return V;
        }
        return result;
    }        // Evaluate an expression in the context of this object.

    public bool TryEvaluateText(string e, object V, out object vobj)
    {
        // Empty text is not an error: it evaluates to null and succeeds.
        if (string.IsNullOrEmpty(e))
        {
            vobj = null;
            return true;
        }

        ValueConverter previousHost = Converter.Host;
        try
        {
            Converter.Host = this;
            vobj = Converter.Evaluate(e);
            return true;
        }
        catch (Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            this.Report.OnReportError(new ArgumentException(string.Format(Strings.ScriptEngineExceptionExpression, e, ex.Message), ex), ShouldReportScriptErrors());
        }
        finally
        {
            Converter.Host = previousHost;
        }
        vobj = V;
        return false;
    }        // Compiles a script against this object.

    /// <summary>
    /// Compiles without catching, so compile errors propagate to the caller; only the host is
    /// restored.
    /// </summary>
    public ScriptStatement RunScript(LabeledIdentifier e)
    {
        ValueConverter current = Converter.Host;
        try
        {
            Converter.Host = this;
            return Converter.Compile(e, false);
        }
        finally
        {
            Converter.Host = current;
        }
    }        // Executes a script against this object.

    /// <summary>
    /// With safe false, an exception is caught and dropped silently; with safe true it is reported,
    /// naming the script by its Id when it has one.
    /// </summary>
    public void ExecuteScript(LabeledIdentifier e, bool safe)
    {
        if (string.IsNullOrEmpty(e.Name))
        {
            return;
        }
        ValueConverter previousHost = Converter.Host;
        try
        {
            Converter.Host = this;
            Converter.Execute(e);
            return;
        }
        catch (Exception ex)
        {
            if (safe)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                string exceptionMessage;
                if (string.IsNullOrEmpty(e.Id))
                {
                    exceptionMessage = string.Format(Strings.ScriptEngineUnnamedScriptFailedToExecute, ex.Message);
                }
                else
                {
                    exceptionMessage = string.Format(Strings.ScriptEngineScriptFailedToExecute, e.Id, ex.Message);
                }
                this.Report.OnReportError(new ArgumentException(exceptionMessage, ex), ShouldReportScriptErrors());
            }
        }
        finally
        {
            Converter.Host = previousHost;
        }
    }        // Executes code represented by the string 'se'. If safe is true, errors are reported.

    /// <summary>
    /// Same flow as the LabeledIdentifier overload, but for raw text, with the name for error
    /// messages passed in separately.
    /// </summary>
    public void ExecuteScript(string se, string scriptName, bool safe)
    {
        if (string.IsNullOrEmpty(se))
        {
            return;
        }
        ValueConverter previousHost = Converter.Host;
        try
        {
            Converter.Host = this;
            Converter.Execute(se);
            return;
        }
        catch (Exception ex)
        {
            if (safe)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                string exceptionMessage;
                if (String.IsNullOrEmpty(scriptName))
                {
                    exceptionMessage = string.Format(Strings.ScriptEngineUnnamedScriptFailedToExecute, ex.Message);
                }
                else
                {
                    exceptionMessage = string.Format(Strings.ScriptEngineScriptFailedToExecute, scriptName, ex.Message);
                }
                this.Report.OnReportError(new ArgumentException(exceptionMessage, ex), ShouldReportScriptErrors());
            }
        }
        finally
        {
            Converter.Host = previousHost;
        }
    }        // Looks up IDEN in this ScriptObject

    /// <summary>
    /// Looks first for a data field of the current scope, then in the cache, then through
    /// ResolveName, then in each ancestor report that exposes its script objects. Data fields are
    /// checked before the cache, so a field wins over a cached name with the same text.
    /// </summary>
    public override object LookupValue(string iden)
    {
        object scriptObject;
        // Try data fields first
        DataField f;
        if (_dataScope != null && _dataScope.DataHandler.Fields.DataFields.TryGetValue(iden, out f))
        {
            return f;
        }
        // Then try current script tables first.
        if (!_cache.TryGetValue(iden, out scriptObject))
        {
            scriptObject = ResolveName(iden);
            if (scriptObject != null)
            {
                // Keep track of symbol.
                _cache.Add(iden, scriptObject);
            }
            else
            {
                // Then 'upstream' objects.
                for (C1FlexReport current = Report.ParentReport; current != null; current = current.ParentReport)
                {
                    // Ancestors that do not expose their objects are skipped, but the walk
                    // continues to their parents. A hit is returned directly, without caching it
                    // and without marking _dependsOnPage.
                    if (current.ExposeScriptObjects)
                    {
                        object o = current.ScriptContext.LookupValue(iden);
                        if (o != null) return o;
                    }
                }
            }
        }
        // Reached for both cached and newly resolved objects, so a callable found through the
        // cache still marks the expression being parsed.
        if (scriptObject is ScriptCallable)
        {
            _dependsOnPage = true;
        }
        return scriptObject;
    }        // Runs the contents of the GlobalScripts section

    public void RunGlobalScripts()
    {
        // Executes GlobalScripts; errors are reported.
        ExecuteScript(new LabeledIdentifier(Report.GlobalScripts, "Report.GlobalScripts", true), true);
    }        // Properties


    public DataScope CurrentScope
    {
        get { return _dataScope; }
    }

    /// <summary>
    /// The evaluator belongs to the report's execution state; this context only borrows it by
    /// setting its Host.
    /// </summary>
    public ScriptEvaluator Converter
    {
        get { return Report.ExecutionState; }
    }

    /// <summary>
    /// The aggregates use this culture when converting values to double and when comparing strings.
    /// </summary>
    public override CultureInfo Culture
    {
        get { return Report.ActualCulture; }
    }

    public Dictionary<string, object> Values
    {
        get { return _cache; }
    }
}
