/*
 * Compiles a filter string once when it is set, then tests items against the compiled expression;
 * empty or whitespace text means every item matches. Matches puts the item into the shared
 * evaluator's CurrentValue before evaluating, so property references are resolved against that
 * item through the reader delegate. Only a result equal to boolean true counts as a match.
 */
using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Holds a filter text and evaluates it against items.
/// </summary>
internal class FilterState
{
    private Expression2 _filterExpression;
    private readonly FilterEvaluator _evaluator;
    private string _filter;

    /// <summary>
    /// Creates a filter state that reads item values with the specified delegate.
    /// </summary>
    public FilterState(Func<object, string, object> propertyReader)
    {
        if (propertyReader == null)
        {
            // The default reader looks up a public property by name through reflection and returns
            // null for a null item, an unknown name or an indexed property.
            propertyReader = (item, name) =>
            {
                if (item == null)
                    return null;

                PropertyInfo property = item.GetType().GetProperty(name);
                if (property == null || property.GetIndexParameters().Any())
                    return null;

                return property.GetValue(item, null);
            };
        }
        _evaluator = new FilterEvaluator(propertyReader);
    }

    /// <summary>
    /// Filter being evaluated.
    /// </summary>
    public string FilterText
    {
        get => _filter;
        set
        {
            // Whitespace-only text becomes null, which clears the filter instead of compiling it;
            // for example, "  " leaves _filterExpression null, so Matches returns true.
            if (string.IsNullOrWhiteSpace(value)) value = null;
            _filter = value;
            _filterExpression = value != null
                ? _evaluator.Compile(value)
                : null;
        }
    }

    /// <summary>
    /// Evaluate filter with specified item.
    /// </summary>
    public string Filter
    {
        get { return FilterText; }
        set { FilterText = value; }
    }

    public bool PassesFilter(object item)
    {
        return Matches(item);
    }

    public bool Matches(object item)
    {
        if (_filterExpression == null)
            return true;

        // This must be set before Evaluate, because ResolveProperty reads CurrentValue for every
        // property reference.
        _evaluator.CurrentValue = item;
        // Equals(true, ...) makes a null or non-boolean result count as no match rather than
        // throwing on a cast.
        return Equals(true, _filterExpression.Evaluate());
    }

    private class FilterEvaluator : ASTEvaluator
    {
        private readonly Func<object, string, object> _propertyReader;

        public FilterEvaluator(Func<object, string, object> propertyReader)
        {
            _propertyReader = propertyReader;
        }

        public object CurrentValue { get; set; }

        /// <summary>
        /// A bare identifier evaluates to its own name as a string.
        /// </summary>
        internal override object ResolveLiteral(string identifier) => identifier;

        internal override object ResolveProperty(MemberExpression member)
        {
            return _propertyReader(CurrentValue, member.MemberName.ToString());
        }
    }
}
