/*
 * Holds a report property that is either a literal value of type T or an expression, which in
 * string form is marked by a leading "=". Subclasses for strings, arbitrary objects and enums
 * supply the formatting, conversion and serialization. In expression mode the value is lazy:
 * _isValueChanged false means currentValue is stale, and reading Value then calls Evaluate.
 * Evaluate has the owner's ActiveReport parse the expression once and evaluate it on each call.
 * Setters switch between the two modes and notify the owner, and serialization writes either an
 * Expression or a Value property, which Deserialize reads back into the matching mode.
 */
using System;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using System.Windows;
using C1.WPF.FlexReport.ScriptEngine;
using System.Runtime;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Represents a script value.
    /// <para>The ScriptValue can be set as an expression; in this case, the C1FlexReport evaluates the expression when needed.</para>
    /// </summary>
    public abstract class ScriptValue<T> : IC1Serializable, IScriptValue, ValueHolder
    {
        /// <summary>
        /// Receives OnObjectChanged whenever Expression, IsExpression or Value changes; its
        /// ActiveReport also compiles and evaluates the expressions.
        /// </summary>
        private IChartBinding _referenceControl; //如果不为null，当Expression或Value变化时调用OnObjectChanged通知对象
        /// <summary>
        /// True when the value comes from _expression; setting Expression turns it on and setting
        /// Value turns it off.
        /// </summary>
        private bool _isExpression;
        /// <summary>
        /// Despite its name, true means currentValue is up to date; false makes the next Value read
        /// call Evaluate.
        /// </summary>
        private bool _isValueChanged;
        private string _expression;
        /// <summary>
        /// Parsed form of _expression, cached between evaluations; it is dropped whenever the text
        /// changes, on AssignFrom, on Deserialize and on ResetEvaluation, so it is parsed again.
        /// </summary>
        private CompiledExpression _scriptEx;
        /// <summary>
        /// Set when ParseExpression returned null; Evaluate then yields default(T) without parsing
        /// again until the expression text changes or a reset clears the flag.
        /// </summary>
        private bool _expressionInvalid;
        internal T currentValue;

        internal const string ExpressionKey = "Expression";
        internal const string ValueKey = "Value";
        /// <summary>
        /// Leading marker of expression text in the implicit string conversions, ToString and
        /// SetValue; for example "=[Price]*2" stores the expression "[Price]*2".
        /// </summary>
        internal static string ExpressionPrefix = "=";
        /// <summary>
        /// Written before a literal string that starts with "=", so "'=abc" stands for the literal
        /// "=abc" instead of an expression.
        /// </summary>
        internal static string QuotePrefix = "'";

        internal abstract string FormatValue(T value);
        /// <summary>
        /// Compares only the literal currentValue with the given default; ShouldSerialize calls it
        /// only outside expression mode.
        /// </summary>
        internal abstract bool IsNonDefault(T defValue);
        internal abstract void WriteValue(C1WriterBase baseWriter);
        internal abstract T ReadValue(C1ReaderBase baseReader);

        /// <summary>
        /// Initializes a new instance of the ScriptValue class.
        /// </summary>
        internal ScriptValue()
        {
            _isExpression = false;
            // A new instance holds the literal default(T), which needs no evaluation.
            _isValueChanged = true;
            currentValue = default(T);
        }

        private void FireReferenceControlChanged()
        {
            if (_referenceControl != null)
            {
                // Passes this instance to the owner; with no owner set, changes raise no
                // notification.
                _referenceControl.OnObjectChanged(this);
            }
        }

        /// <summary>
        /// The default is a plain cast, which throws on a value of another type; the string, object
        /// and enum subclasses replace it with their own conversion.
        /// </summary>
        internal virtual T ConvertValue(object value)
        {
            return (T)value;
        }

        internal bool UsesParameter(ReportParameter param)
        {
            // Looks for the parameter's name as an identifier in the expression text, so a literal
            // value never counts as using a parameter.
            return _isExpression && StringParser.ContainsIdent(_expression, param.Name);
        }

        internal void ResetEvaluation()
        {
            // Besides marking the value stale, drops the parsed form and the failure flag, so even
            // an expression that failed to parse is tried again on the next read.
            InvalidateValue();
            _scriptEx = null;
            _expressionInvalid = false;
        }

        internal void InvalidateValue()
        {
            // Literal values never need evaluation, so only expression mode marks the cache stale.
            if (_isExpression)
            {
                _isValueChanged = false;
                currentValue = default(T);
                // A flagged parsed expression is discarded so Evaluate parses it anew; an
                // unflagged one is kept and only evaluated again.
                if (IsBound)
                {
                    _scriptEx = null;
                }
            }
        }

        internal void ResetAll()
        {
            // Returns to the constructor's state, a literal default(T), without notifying the
            // owner.
            _expression = null;
            _scriptEx = null;
            _expressionInvalid = false;
            _isExpression = false;
            _isValueChanged = true;
            currentValue = default(T);
        }

        /// <summary>
        /// Equals is not overridden here, so it returns false only when value is this same
        /// instance; any other source is copied and true is returned, while null throws
        /// ArgumentException.
        /// </summary>
        internal bool TryAssignFrom(ScriptValue<T> value)
        {
            if (value == null)
            {
                throw new ArgumentException();
            }
            else if (Equals(value))
            {
                return false;
            }
            else
            {
                AssignFrom(value);
                return true;
            }
        }

        internal bool ShouldSerialize(T defValue)
        {
            // A literal is written only when it differs from the default; an expression is written
            // whenever its text is non-empty, so an expression with "" as its text is not written
            // at all.
            if (!_isExpression)
            {
                return IsNonDefault(defValue);
            }
            else
            {
                return !string.IsNullOrEmpty(_expression);
            }
        }

        internal void Evaluate()
        {
            // Without an owner there is no report to parse against, so both this case and an empty
            // expression yield default(T) but still count as evaluated.
            if (_referenceControl == null || string.IsNullOrEmpty(_expression))
            {
                currentValue = default(T);
            }
            else if (_expressionInvalid)
            {
                currentValue = default(T);
            }
            else
            {
                // Parses on first use and again whenever the cached form is flagged; otherwise the
                // parsed tree is reused for each evaluation.
                if (_scriptEx == null || _scriptEx.IsFlagged)
                {
                    _scriptEx = _referenceControl.ActiveReport.ParseExpression(_expression);
                    if (_scriptEx == null)
                    {
                        _expressionInvalid = true;   //解析错误以后不再解析
                        currentValue = default(T);
                        // Marked as evaluated so that later Value reads return default(T) without
                        // calling Evaluate again.
                        _isValueChanged = true;
                        return;
                    }
                }
                object val;
                // The result passes through the subclass ConvertValue; for ScriptEnumValue a
                // string or number is mapped to a member, and an unmatched result throws out of
                // the Value getter.
                _referenceControl.ActiveReport.TryEvaluate(_scriptEx.Operand, default(T), out val);
                currentValue = ConvertValue(val);
            }
            // Reached on every path except the parse failure, which sets it itself; the cached
            // value then stands until the next invalidation or change.
            _isValueChanged = true;
        }

        internal IChartBinding Owner
        {
            get { return _referenceControl; }
            set { _referenceControl = value; }
        }

        internal bool IsBound
        {
            get { return _scriptEx != null && _scriptEx.IsFlagged; }
        }

        internal ScriptNode BindingTarget
        {
            // Dereferences _scriptEx directly, so it throws while nothing has been parsed; check
            // IsBound first.
            get { return _scriptEx.Operand; }
        }

        /// <summary>
        /// Assigns content from another ScriptValue object.
        /// </summary>
        public void AssignFrom(ScriptValue<T> source)     //not copy ReferenceControl
        {
            // Copies mode, text, cache state and failure flag but leaves Owner as it is and drops
            // the parsed form, so the target parses against its own owner's report; no change
            // notification is raised.
            _isExpression = source._isExpression;
            _isValueChanged = source._isValueChanged;
            _expression = source._expression;
            _expressionInvalid = source._expressionInvalid;
            currentValue = source.currentValue;
            _scriptEx = null;
        }

        /// <summary>
        /// Overridden. Returns a string that represents the current ScriptValue object.
        /// </summary>
        public override string ToString()
        {
            // A literal string beginning with "=" comes back quoted from
            // ScriptStringValue.FormatValue, so the implicit string conversions read this output
            // back as the same literal.
            if (!_isExpression)
            {
                return FormatValue(currentValue);
            }

            // Expression mode returns the text with its "=" marker, for example "=[Salary]*2",
            // without evaluating it.
            return ExpressionPrefix + _expression;
        }



        /// <summary>
        /// Indicates whether the value of current ScriptValue object is evaluated from a expression or from a old value.
        /// </summary>
        public bool IsExpression
        {
            get { return _isExpression; }
            set
            {
                // Setting the current mode again neither clears the value nor notifies the owner.
                if (_isExpression == value)
                {
                    return;
                }
                _isExpression = value;
                // Turning expression mode on keeps _expression and marks the value stale; turning
                // it off keeps currentValue, which is default(T) unless an evaluation has run
                // since then.
                if (_isExpression)
                {
                    currentValue = default(T);
                    _isValueChanged = false;
                }
                else
                {
                    _isValueChanged = true;
                }
                FireReferenceControlChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value expression.
        /// <para>When setting a expression,IsExpression property is set to true immediately.</para>
        /// </summary>
        /// <remarks>
        /// Reference:
        /// <para>=[Start Date]+DateDif(""yyyy-M-d"",[Date of Birth],[Start Date])*0.02*[Salary]</para>
        /// <para>=AvgPrice(Status:=[Sold], Product:=[@Products])</para>
        /// </remarks>
        public string Expression
        {
            get { return _expression; }
            set
            {
                // Setting the same text while in expression mode does nothing, so an already
                // compiled expression and its value are kept.
                if (_expression != value || !_isExpression)
                {
                    _expression = value;
                    // Dropping the parsed form and the failure flag lets the new text be parsed on
                    // the next read.
                    _scriptEx = null;
                    _expressionInvalid = false;
                    _isValueChanged = false;
                    _isExpression = true;
                    currentValue = default(T);
                    FireReferenceControlChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of current ScriptValue object.
        /// <para>When setting the Value property,the IsExpression property is set to false immediately.</para>
        /// </summary>
        public T Value
        {
            get
            {
                // This is the point of lazy evaluation; repeated reads reuse the cached result
                // until something marks it stale again.
                if (!_isValueChanged)
                {
                    Evaluate();
                }
                return currentValue;
            }
            set
            {
                // An equal literal is ignored, but any assignment in expression mode switches to
                // the literal, even when the cached result matches.
                if (!_isExpression && Utils.AreObjectsEqual(currentValue, value))
                {
                    return;
                }
                _isValueChanged = true;
                _isExpression = false;
                currentValue = value;
                FireReferenceControlChanged();
            }
        }

        /// <summary>
        /// Return a ToString value and don't check the IsExpression value.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                // Evaluates the expression when needed and formats the result, where ToString
                // would return the "=" text instead.
                return FormatValue(this.Value);
            }
        }

        /// <summary>
        /// Converts the ScriptValue object to a string.
        /// </summary>
        public static implicit operator string(ScriptValue<T> value)
        {
            // Calls ToString on the argument, so a null ScriptValue throws here.
            return value.ToString();
        }




        void IC1Serializable.Serialize(C1WriterBase baseWriter)
        {
            // Exactly one property is written: Expression with the text, or the literal through
            // the subclass WriteValue.
            if (_isExpression)
            {
                baseWriter.WriteString(ExpressionKey, _expression);
            }
            else
            {
                WriteValue(baseWriter);
            }
        }

        void IC1Serializable.Deserialize(C1ReaderBase baseReader)
        {
            // When the reader has no property to offer, the current state is left unchanged.
            if (!baseReader.ReadProp())
            {
                return;
            }

            // Any property name other than Expression is read as the literal value.
            if (baseReader.PropName == ExpressionKey)
            {
                _expression = baseReader.ReadString();
                _isExpression = true;
                _isValueChanged = false;
                currentValue = default(T);
            }
            else
            {
                currentValue = ReadValue(baseReader);
                _isExpression = false;
                _isValueChanged = true;
                _expression = null;
            }
            // In both cases the parsed form and the failure flag are reset, so a loaded expression
            // is parsed fresh.
            _scriptEx = null;
            _expressionInvalid = false;
        }

        void IC1Serializable.ReadProp(C1ReaderBase baseReader)
        {

        }

        void IScriptValue.SetValue(object value, ScriptEvaluator evaluator)
        {
            string s = value as string;
            // Only strings beginning with "=" become expressions, so "= '123'" stores the
            // expression " '123'"; anything else, including null and "", is converted with
            // ConvertValue and set as a literal.
            if (!string.IsNullOrEmpty(s) && s.StartsWith(ExpressionPrefix))//字符串可能用等号开头：例如= '123'
            {
                Expression = s.Substring(1);
            }
            else
            {
                Value = ConvertValue(value);
            }
        }

        object ValueHolder.GetValue()
        {
            return this.Value;
        }
    }

    /// <summary>
    /// Represents a string script value.
    /// <para>The ScriptValue can be set as an expression; in this case, the C1FlexReport evaluates the expression when needed.</para>
    /// </summary>
    public class ScriptStringValue : ScriptValue<string>
    {
        /// <summary>
        /// Converts a string to a ScriptStringValue object.
        /// </summary>
        public static implicit operator ScriptStringValue(string value)
        {
            // Null and empty text give a literal null value.
            if (string.IsNullOrEmpty(value))
            {
                return new ScriptStringValue(); 
            }
            else if (value.StartsWith(ExpressionPrefix))
            {
                return new ScriptStringValue() { Expression = value.Substring(1) };
            }
            else if (value.StartsWith(QuotePrefix + ExpressionPrefix))
            {
                // Only the quote in front of "=" is removed, so "'=x" becomes the literal "=x";
                // text such as "'abc" is kept whole by the last branch.
                return new ScriptStringValue() { Value = value.Substring(1) };     // 去除单引号
            }
            return new ScriptStringValue() { Value = value };
        }

        internal override string FormatValue(string v)
        {
            if (string.IsNullOrEmpty(v))
            {
                return v;
            }
            else if (v.StartsWith(ExpressionPrefix))      //原字符串开头是'='
            {
                // The literal "=5" is formatted as "'=5", which the implicit conversion turns back
                // into the literal rather than into an expression.
                return QuotePrefix + v;
            }
            return v;
        }

        internal override string ConvertValue(object value)
        {
            // An evaluation result of any type becomes its ToString text, and null stays null.
            if (value == null)
            {
                return null;
            }
            else
            {
                return value.ToString();
            }
        }



        internal override bool IsNonDefault(string defValue)
        {
            // With a null or empty default, null and "" both count as default, so neither of them
            // is written.
            if (string.IsNullOrEmpty(defValue))
            {
                return !string.IsNullOrEmpty(currentValue);
            }
            else
            {
                // Ordinal value comparison of the two strings.
                return currentValue != defValue;
            }
        }


        internal override void WriteValue(C1.WPF.Document.Serialization.C1WriterBase baseWriter)
        {
            baseWriter.WriteString(ValueKey, currentValue);
        }

        internal override string ReadValue(C1.WPF.Document.Serialization.C1ReaderBase baseReader)
        {
            return baseReader.ReadString();
        }
    }

    /// <summary>
    /// Represents a Object script value.
    /// </summary>
    public class ScriptObjectValue : ScriptValue<object>
    {
        internal override string FormatValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            else
            {
                // Passes the invariant culture, so formatting does not follow the current culture.
                return ValueConverter.FormatValue(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        internal override object ConvertValue(object value)
        {
            // No conversion: evaluated results are stored as they come.
            return value;
        }

        internal override bool IsNonDefault(object defValue)
        {
            return !Utils.AreObjectsEqual(currentValue, defValue);
        }

        internal override void WriteValue(C1.WPF.Document.Serialization.C1WriterBase baseWriter)
        {
            baseWriter.WriteObject(ValueKey, currentValue, false, true, false);
        }

        internal override object ReadValue(C1.WPF.Document.Serialization.C1ReaderBase baseReader)
        {
            return baseReader.ReadObject(null, null);
        }

        /// <summary>
        /// Converts a string to a ScriptObjectValue object.
        /// </summary>
        public static implicit operator ScriptObjectValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new ScriptObjectValue();
            }
            else if (value.StartsWith(ExpressionPrefix))
            {
                return new ScriptObjectValue() { Expression = value.Substring(1) };
            }
            else if (value.StartsWith(QuotePrefix + ExpressionPrefix))
            {
                // As with strings, "'=x" stores the literal "=x"; other text is stored as a string
                // and not parsed into another type.
                return new ScriptObjectValue() { Value = value.Substring(1) };     // 去除单引号
            }
            return new ScriptObjectValue() { Value = value };
        }
    }

    /// <summary>
    /// Represents a enum script value.
    /// <para>The ScriptValue can be set as an expression; in this case, the C1FlexReport evaluates the expression when needed.</para>
    /// </summary>
    public class ScriptEnumValue<T> : ScriptValue<T> where T : struct
    {
        internal override string FormatValue(T value)
        {
            return value.ToString();
        }

        internal override T ConvertValue(object value)
        {
            // Accepts a value already of type T, a member name matched without regard to letter
            // case, or a number equal to a defined member; anything else throws.
            if (value is T)
            {
                return (T)value;
            }
            else if (value is string)
            {
                T comp;
                if (Enum.TryParse((string)value, true, out comp))
                {
                    return comp;
                }
                else
                {
                    throw new Exception(string.Format(Strings.InvalidString, value, typeof(T)));
                }
            }
            else
            {
                double numVal;
                if (Utils.TryAsNumber(value, out numVal))
                {
                    // The number is truncated toward zero, so 2.9 picks the member with value 2 if
                    // one is defined; an undefined number falls through to the throw.
                    int intVal = (int)numVal;
                    if (Enum.IsDefined(typeof(T), intVal))
                    {
                        return (T)Enum.ToObject(typeof(T), intVal);
                    }
                }
                throw new Exception(string.Format(Strings.InvalidValue, Utils.ValueToString(value), typeof(T)));
            }
        }

        internal override bool IsNonDefault(T defValue)
        {
            return !currentValue.Equals(defValue);
        }

        internal override void WriteValue(C1.WPF.Document.Serialization.C1WriterBase baseWriter)
        {
            baseWriter.WriteObject(ValueKey, currentValue, false, true, false);
        }

        internal override T ReadValue(C1.WPF.Document.Serialization.C1ReaderBase baseReader)
        {
            object val = baseReader.ReadObject(null, null);
            return (T)val;
        }

        /// <summary>
        /// Converts a string to a ScriptEnumValue{T} object.
        /// </summary>
        public static implicit operator ScriptEnumValue<T>(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Unlike the string and object conversions, empty or null text throws instead of
                // giving a default value.
                throw new Exception(string.Format(Strings.InvalidString, value, typeof(T)));
            }
            else if (value.StartsWith(ExpressionPrefix))
            {
                return new ScriptEnumValue<T>() { Expression = value.Substring(1) };
            }
            else
            {
                T setvalue;
                // This parse is case-sensitive, so a name in different letter case throws here
                // although ConvertValue accepts it; no "'=" quoting is handled.
                if (Enum.TryParse(value, out setvalue))
                {
                    return new ScriptEnumValue<T>() { Value = setvalue };
                }
                else
                {
                    throw new Exception(string.Format(Strings.InvalidString, value, typeof(T)));
                }
            }
        }

        /// <summary>
        /// Converts a value to a ScriptEnumValue{T} object.
        /// </summary>
        public static implicit operator ScriptEnumValue<T>(T value)
        {
            return new ScriptEnumValue<T>() { Value = value };
        }
    }
}
