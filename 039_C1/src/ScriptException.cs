/*
 * Builds script error messages. A formatted constructor calls string.Format, and a positional
 * constructor chooses the format that includes the nearby text only when that text is non-empty.
 */
using System;
using C1.WPF.FlexReport;

internal class ScriptException : Exception {
    public ScriptException(string message) : base(message) {
    }
    public ScriptException(string format, params object[] args) : this(string.Format(format, args)) {
    }
    public ScriptException(string expression, string near, int line, int column) : this(near.Length > 0 ? 
        string.Format(Strings.ScriptEngineNearErrorPos, near, line, column) : 
        string.Format(Strings.ScriptEngineErrorPos, line, column)) {
    }
}
