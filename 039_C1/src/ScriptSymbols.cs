using System.Collections;

/// <summary>
/// A named value of a script: a variable or a constant.
/// </summary>
internal abstract class ScriptProperty
{
    protected ScriptProperty(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public abstract object Value { get; set; }

    /// <summary>Gets the name, which the parser reports and uses as a routine's name.</summary>
    public override string ToString()
    {
        return Name;
    }
}

/// <summary>
/// A script variable, created the first time a script names it. A Const declaration marks it constant.
/// </summary>
internal class VariableSymbol : ScriptProperty
{
    private object _value;

    public VariableSymbol(string name) : base(name)
    {
    }

    public bool IsConstant;

    public override object Value
    {
        get { return _value; }
        set { _value = value; }
    }
}

/// <summary>
/// A built-in constant such as vbCrLf; a script cannot assign to it.
/// </summary>
internal class ConstantSymbol : ScriptProperty
{
    private readonly object _content;

    public ConstantSymbol(string name, object content) : base(name)
    {
        _content = content;
    }

    public override object Value
    {
        get { return _content; }
        set { throw new ScriptException(C1.WPF.FlexReport.Strings.ScriptEngineCannotAssignNewValueToConstant, Name); }
    }
}

/// <summary>
/// A Sub or Function that a script defines. A Function returns the value the body assigns to its name.
/// </summary>
internal class Routine
{
    public Routine(FunctionCall definition, bool isFunction)
    {
        Definition = definition;
        IsFunction = isFunction;
    }

    public FunctionCall Definition { get; }

    /// <summary>Gets the routine's name.</summary>
    public override string ToString()
    {
        return Definition.FunctionName;
    }

    public bool IsFunction { get; }

    /// <summary>
    /// Gets or sets the value the running body assigned to the routine's name.
    /// </summary>
    public object Result { get; set; }

    /// <summary>
    /// Runs the body with the call's arguments and returns its result; a recursive call keeps the caller's result.
    /// </summary>
    public object Invoke(ScriptEvaluator context, ArrayList arguments)
    {
        object outer = Result;
        Result = null;
        try
        {
            Definition.InvokeFunction(context, arguments);
            return Result;
        }
        finally
        {
            Result = outer;
        }
    }
}
