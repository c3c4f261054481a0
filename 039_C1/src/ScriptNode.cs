/*
 * ScriptNode is the base of the expression tree. It evaluates only literal tokens, returning their
 * value, and throws for any other token kind. The evaluator passed to a constructor can be
 * replaced later by SetContext, and Culture reads through the current evaluator. Subclasses
 * override Evaluate, SetContext and ToString.
 */
using System;
using System.Globalization;
using C1.WPF.FlexReport;
using C1.WPF.FlexReport.ScriptEngine;

internal class ScriptNode {
    protected ScriptEvaluator context;
    protected ScriptToken token;
    internal int Position;
    private string label;
    public virtual void SetContext(object data, ScriptEvaluator evaluator) {
        context = evaluator;
    }
    public virtual object Evaluate() {
        if(token.TokenKind != TKTYPE.LIT) {
            throw new ArgumentException(Strings.ScriptEngineExceptionBadExpression);
        }
        return token.Value;
    }
    public override string ToString() {
        return token.Value.ToString();
    }
    public CultureInfo Culture {
        get {
            return context.Culture;
        }
    }
    public string Label {
        get {
            return label;
        }
        set {
            label = value;
        }
    }
    /// <summary>
    /// This constructor leaves token null, so Evaluate and ToString depend on a subclass overriding
    /// them.
    /// </summary>
    internal ScriptNode(ScriptEvaluator evaluator) {
        context = evaluator;
    }
    internal ScriptNode(ScriptEvaluator evaluator, ScriptToken scriptToken) {
        context = evaluator;
        token = scriptToken;
    }
}
