/*
 * Computes report aggregate functions over the rows of a data scope for the script engine.
 * AggregateFunctionInfo pairs each script-visible name with a factory, and a name lookup calls
 * that factory to get a calculator bound to a ReportScriptContext. The script then calls one of
 * the Value overloads. These map the positional arguments onto the expression, an extra operand, a
 * WHERE filter and a group. Evaluate then picks the scope and checks a per-scope cache keyed on
 * the argument labels; only on a miss does it rewind the scope's DataHandler and run the
 * subclass's ComputeResult. Subclasses share row-walking helpers that filter rows through
 * IsIncluded and convert values to double with the report culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using C1.WPF.FlexReport;

/// <summary>
/// Describes one aggregate function: the name scripts call it by, the factory that builds its
/// calculator, and whether it takes an extra operand, which changes how Value maps its arguments.
/// </summary>
internal class AggregateFunctionInfo
{
    public string Name;
    public AggregateFactory Factory;
    /// <summary>
    /// When true, the second script argument is the extra operand (N, a weight or a second series),
    /// and the WHERE and group arguments shift one place to the right.
    /// </summary>
    public bool RequiresArgument;

    /// <summary>
    /// Each factory sets Context on the new calculator, so its Value overloads evaluate against
    /// that report context.
    /// </summary>
    public static readonly AggregateFunctionInfo Sum = new AggregateFunctionInfo { Name = "Sum", Factory = node => new SumAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Min = new AggregateFunctionInfo { Name = "Min", Factory = node => new MinAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Max = new AggregateFunctionInfo { Name = "Max", Factory = node => new MaxAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Average = new AggregateFunctionInfo { Name = "Avg", Factory = node => new AverageAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Count = new AggregateFunctionInfo { Name = "Count", Factory = node => new CountAggregate { Context = node } };
    public static readonly AggregateFunctionInfo CountDistinct = new AggregateFunctionInfo { Name = "CountDistinct", Factory = node => new CountDistinctAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Range = new AggregateFunctionInfo { Name = "Range", Factory = node => new RangeAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Variance = new AggregateFunctionInfo { Name = "Var", Factory = node => new VarianceAggregate { Context = node } };
    public static readonly AggregateFunctionInfo VariancePopulation = new AggregateFunctionInfo { Name = "VarP", Factory = node => new VariancePopulationAggregate { Context = node } };
    public static readonly AggregateFunctionInfo StandardDeviation = new AggregateFunctionInfo { Name = "StDev", Factory = node => new StandardDeviationAggregate { Context = node } };
    public static readonly AggregateFunctionInfo StandardDeviationPopulation = new AggregateFunctionInfo { Name = "StDevP", Factory = node => new StandardDeviationPopulationAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Median = new AggregateFunctionInfo { Name = "Median", Factory = node => new MedianAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Mode = new AggregateFunctionInfo { Name = "Mode", Factory = node => new ModeAggregate { Context = node } };
    public static readonly AggregateFunctionInfo NthLargest = new AggregateFunctionInfo { Name = "NthLargest", RequiresArgument = true, Factory = node => new NthLargestAggregate { Context = node } };
    public static readonly AggregateFunctionInfo NthSmallest = new AggregateFunctionInfo { Name = "NthSmallest", RequiresArgument = true, Factory = node => new NthSmallestAggregate { Context = node } };
    public static readonly AggregateFunctionInfo NthMostFrequent = new AggregateFunctionInfo { Name = "NthMostFrequent", RequiresArgument = true, Factory = node => new NthMostFrequentAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Percentile = new AggregateFunctionInfo { Name = "Percentile", RequiresArgument = true, Factory = node => new PercentileAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Covariance = new AggregateFunctionInfo { Name = "Covariance", RequiresArgument = true, Factory = node => new CovarianceAggregate { Context = node } };
    public static readonly AggregateFunctionInfo Correlation = new AggregateFunctionInfo { Name = "Correlation", RequiresArgument = true, Factory = node => new CorrelationAggregate { Context = node } };
    public static readonly AggregateFunctionInfo WeightedAverage = new AggregateFunctionInfo { Name = "WeightedAvg", RequiresArgument = true, Factory = node => new WeightedAverageAggregate { Context = node } };

    /// <summary>
    /// ResolveName walks this array in order and returns the first entry whose name matches the
    /// identifier, so it finds a function only if that function is listed here.
    /// </summary>
    public static readonly AggregateFunctionInfo[] AllFunctions = new AggregateFunctionInfo[]
    {
        Sum, Min, Max, Average, Count, CountDistinct, Range, Variance, VariancePopulation, StandardDeviation,
        StandardDeviationPopulation, Median, Mode, NthLargest, NthSmallest, NthMostFrequent, Percentile,
        Covariance, Correlation, WeightedAverage
    };
}

/// <summary>
/// Base for every aggregate: subclasses supply ComputeResult, which scans the rows, and Descriptor,
/// which also forms part of the cache key.
/// </summary>
internal abstract class AggregateCalculator
{
    /// <summary>
    /// Set by the factory; Value passes it to Evaluate as the context that supplies the current
    /// scope and the culture.
    /// </summary>
    public ReportScriptContext Context;

    /// <summary>
    /// Receives the scope's handler already rewound to its first row; e is the main expression,
    /// field is the extra operand or null, and where is the filter or null.
    /// </summary>
    protected abstract object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where);

    public abstract AggregateFunctionInfo Descriptor { get; }

    /// <summary>
    /// Finds the scope an explicit group argument names. A string is matched case-insensitively
    /// against scope names from the current scope up through Parent; any other value is compared
    /// with == against each scope's Source. With scopes Detail under Region, "region" yields the
    /// Region scope. A null argument keeps the current scope, and no match throws ScriptException.
    /// </summary>
    private DataScope GetExplicitScope(DataScope currentScope, object groupExpression)
    {
        if (groupExpression == null) return currentScope;
        DataScope scope;
        string groupName = groupExpression as string;
        if (groupName != null)
        {	
            for (scope = currentScope; scope != null; scope = scope.Parent)
            {
                if (string.Compare(scope.Name, groupName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    break;
                }
            }
        }														
        else
        {
            for (scope = currentScope; scope != null; scope = scope.Parent)
            {
                if (scope.Source == groupExpression) break;
            }
        }
        if (scope == null)
        {
            throw new ScriptException(Strings.ScriptEngineDataScopeNotFound, new object[] { groupExpression });
        }
        return scope;
    }

    /// <summary>
    /// Does nothing unless the report's EnableAggregatesOnReportFields option is on; then it calls
    /// AddToAggregateList on every field placed in the page header or page footer section.
    /// </summary>
    private static void AddAggregateListToFields(ReportScriptContext node)
    {
        var report = node.Report;
        var isAggregatePropertySet = report.BehaviorOptions.EnableAggregatesOnReportFields;
        if (!isAggregatePropertySet)
        {
            return;
        }
        foreach (FieldBase field in report.Fields)
        {
            if (field.Section == SectionTypeEnum.PageHeader || field.Section == SectionTypeEnum.PageFooter)
            {
                field.AddToAggregateList(); 
            }
        }
    }

    /// <summary>
    /// Results are cached by the source labels of the argument nodes, not by their values. Two
    /// calls with the same function and the same expression text in the same scope therefore share
    /// one computed result. The group argument is not in the key; it instead selects which scope's
    /// cache is used.
    /// </summary>
    public object Evaluate(ReportScriptContext node, ScriptNode e, ScriptNode field, ScriptNode groupExpression,
        ScriptNode where)
    {
        // Get right current data scope.
        DataScope currentScope = node.CurrentScope;
        
        if (groupExpression != null)
        {
            // The group expression is evaluated now, in the current context, and its value selects
            // the scope.
            currentScope = GetExplicitScope(currentScope, groupExpression.Evaluate());				
        }
        // Missing optional arguments become empty strings, so the key's hash and equality never
        // meet a null label.
        CacheKey lookupKey = new CacheKey()
        {
            Descriptor = Descriptor,
            FirstArg = e.Label,
            SecondArg = field == null ? string.Empty : field.Label,
            ThirdArg = where == null ? string.Empty : where.Label
        };
        object lookup;
        if (!currentScope.Lookup(lookupKey, out lookup))
        {
            // The cursor wraps the scan and is disposed once ComputeResult returns.
            using (DataCursor iter = new DataCursor(currentScope.DataHandler))
            {
                // Rewinds before computing, and the subclasses rewind again themselves, so each
                // scan starts at the first row whatever the handler's earlier position was.
                currentScope.DataHandler.MoveFirst();
                lookup = ComputeResult(node, currentScope.DataHandler, e, field, where);
            }
            // Stores the result under the key in this scope for later calls with the same labels.
            currentScope.AddLookup(lookupKey, lookup);
        }
        return lookup;
    }

    #region utility methods

    // Helper method to test if a boolean expression is true or false.
    protected bool IsIncluded(ScriptNode where)
    {
        // No filter means every row counts.
        if (where == null) 
        {
            return true;
        }
        bool b;
        // Only a filter value that converts to false excludes a row; a value that does not convert
        // to a boolean leaves the row included.
        if (ValueConverter.TryToBoolean(where.Evaluate(), out b)) 
        {
            return b;
        }
        return true;
    }

    /// <summary>
    /// A single pass that collects the count, sum and sum of squares of the values that pass the
    /// filter and convert to double with the report culture. Rows that do not convert are skipped
    /// rather than counted as zero. For the values 2, 4 and 6 it yields cnt 3, sum 12 and sumsq 56.
    /// </summary>
    protected void Accumulate(ReportScriptContext node, DataHandler handler, ScriptNode e, ScriptNode where, out int cnt,
        out double sum, out double sumsq)
    {
        cnt = 0;
        sum = 0.0;
        sumsq = 0.0;
        // Rewinds so the result does not depend on where the handler stands when the helper is
        // called.
        handler.MoveFirst();
        while (!handler.EOF())
        {
            // Add all fields with dataMember to the aggregate list.
            AddAggregateListToFields(node);

            // Evaluate WHERE, skip row if false.
            double v;
            // Uses the report culture, like the other aggregates.
            if (IsIncluded(where) && ScriptEvaluator.TryGetDouble(e.Evaluate(), node.Culture, false, out v))
            {
                cnt++;
                sum += v;
                sumsq += v * v;
            }
            handler.MoveNext();
        }
    }

    /// <summary>
    /// Works in two passes. The first pass keeps only rows that pass the filter and whose x and y
    /// both convert to double. The second pass sums products of deviations from the two means. For
    /// x = 1, 2, 3 and y = 2, 4, 6 the means are 2 and 4, giving sum_xy 4, sum_x2 2 and sum_y2 8.
    /// </summary>
    protected void AccumulatePairs(ReportScriptContext node, DataHandler handler, ScriptNode x, ScriptNode y, ScriptNode where, out int n, out double sum_xy, out double sum_x2, out double sum_y2)
    {
        List<double> arrx = new List<double>();
        List<double> arry = new List<double>();
        handler.MoveFirst();
        while (!handler.EOF())
        {
            // Add all fields with dataMember to the aggregate list.
            AddAggregateListToFields(node);

            // Evaluate WHERE, skip row if false.
            if (IsIncluded(where))
            {
                double x_value;
                bool xIsValid = ScriptEvaluator.TryGetDouble(x.Evaluate(), node.Culture, false, out x_value);
                double y_value;
                bool yIsValid = ScriptEvaluator.TryGetDouble(y.Evaluate(), node.Culture, false, out y_value);
                // A pair is kept only when both sides convert, so the two lists always have the
                // same length and matching indices.
                if (xIsValid && yIsValid)
                { 
                    arrx.Add(x_value);
                    arry.Add(y_value);
                }
            }
            handler.MoveNext();
        }
        sum_xy = 0;
        sum_x2 = 0;
        sum_y2 = 0;
        n = arrx.Count;
        // With no valid pairs, all sums stay 0 and n is 0, which every caller checks before
        // dividing.
        if (n == 0)
        {
            return;
        }
        double avg_x = arrx.Average();
        double avg_y = arry.Average();
        for (int i = 0; i < n; i++)
        {
            double diff_x = arrx[i] - avg_x;
            double diff_y = arry[i] - avg_y;
            sum_xy += diff_x * diff_y;
            sum_x2 += diff_x * diff_x;
            sum_y2 += diff_y * diff_y;
        }
    }
    #endregion

    /// <summary>
    /// Scripts call these Value overloads; the shorter ones pad the missing trailing arguments with
    /// null.
    /// </summary>
    public object Value(ScriptNode arg1)
    {
        return Value(arg1, null, null, null);
    }

    public object Value(ScriptNode arg1, ScriptNode arg2)
    {
        return Value(arg1, arg2, null, null);
    }

    public object Value(ScriptNode arg1, ScriptNode arg2, ScriptNode arg3)
    {
        return Value(arg1, arg2, arg3, null);
    }

    /// <summary>
    /// Maps positional script arguments by function kind. With RequiresArgument, arg1 is the
    /// expression, arg2 the extra operand, arg3 the filter and arg4 the group, as in
    /// NthLargest(Price, 3, Qty &gt; 0, "Region"). Otherwise arg1 is the expression, arg2 the
    /// filter and arg3 the group, as in Sum(Price, Qty &gt; 0, "Region"), and arg4 is ignored.
    /// </summary>
    public object Value(ScriptNode arg1, ScriptNode arg2, ScriptNode arg3, ScriptNode arg4)
    {
        if (Descriptor.RequiresArgument)
        {
            return Evaluate(this.Context, arg1, arg2, arg4, arg3);
        }
        return Evaluate(this.Context, arg1, null, arg3, arg2);
    }

    /// <summary>
    /// Identifies a cached result within a scope by the function and by the labels of its
    /// expression, extra operand and filter; labels are compared as strings, so equal text means an
    /// equal key.
    /// </summary>
    private class CacheKey
    {
        public AggregateFunctionInfo Descriptor;
        public string FirstArg;
        public string SecondArg;
        public string ThirdArg;

        public override int GetHashCode()
        {
            // Every member must be non-null here; Evaluate fills the optional ones with empty
            // strings.
            return Descriptor.GetHashCode() ^ FirstArg.GetHashCode() ^ SecondArg.GetHashCode() ^ ThirdArg.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            CacheKey key = obj as CacheKey;
            // Descriptor is compared by reference, which matches because each function has a
            // single static AggregateFunctionInfo instance.
            return key != null && Descriptor == key.Descriptor && FirstArg == key.FirstArg && SecondArg == key.SecondArg && ThirdArg == key.ThirdArg;
        }
    }
}

/// <summary>
/// Sum of the filtered values that convert to double; 0 when none convert, since Accumulate starts
/// the sum at 0.
/// </summary>
internal class SumAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt;
        double sum, sumsq;
        Accumulate(node, t, e, where, out cnt, out sum, out sumsq);
        return sum;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Sum; }
    }
}

/// <summary>
/// Finds a minimum across mixed value types. Non-null values go into three tracks: DateTime values,
/// values that convert to double, and all others, which are compared as strings with the report
/// culture's CompareInfo. The result is the numeric minimum if any number was seen, else the date
/// minimum, else the string minimum. With no non-null values it returns the integer 0.
/// </summary>
internal class MinAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        bool seenDouble = false;
        bool seenDateTime = false;
        string minString = null;
        // This starting value is never returned by itself, because seenDateTime gates both the
        // first comparison and the result.
        DateTime minDateTime = new DateTime(0);
        // Starting at double.MaxValue lets the first converted number replace it.
        double minDouble = double.MaxValue;
        int cnt = 0;

        t.MoveFirst();
        while (!t.EOF())
        {
            if (IsIncluded(where))
            {
                object tmp = e.Evaluate();
                if (!C1.WPF.Document.Utils.IsNull(tmp))
                {
                    cnt++;
                    // DateTime is tested before the double conversion, so dates never enter the
                    // numeric track.
                    if (tmp is DateTime)
                    {
                        if (!seenDateTime || DateTime.Compare(minDateTime, (DateTime)tmp) > 0)
                        {
                            minDateTime = (DateTime)tmp;
                        }
                        seenDateTime = true;
                    } 
                    else
                    {
                        double tmpDouble;
                        if (ScriptEvaluator.TryGetDouble(tmp, node.Culture, false, out tmpDouble))
                        {
                            if (tmpDouble < minDouble)
                            {
                                minDouble = tmpDouble;
                            }
                            seenDouble = true;
                        } 
                        else
                        {
                            // Only values that are neither DateTime nor convertible to double
                            // reach the string track.
                            string tmpString = tmp.ToString();
                            if (minString == null || node.Culture.CompareInfo.Compare(minString, tmpString) > 0)
                            {
                                minString = tmpString;
                            }
                        }
                    }
                }
            }
            t.MoveNext();
        }
        // cnt counts every non-null value of every type, so it is zero only when all included rows
        // gave null or no row passed the filter.
        if (0 == cnt)
        {
            return 0;
        }
        if (seenDouble)
        {
            return minDouble;
        }
        if (seenDateTime)
        {
            return minDateTime;
        }
        return minString;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Min; }
    }
}

/// <summary>
/// Mirrors MinAggregate with the comparisons reversed: numbers take precedence over dates, dates
/// over strings, and no non-null values gives the integer 0.
/// </summary>
internal class MaxAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        bool seenDouble = false;
        bool seenDateTime = false;
        string maxString = null;
        DateTime maxDateTime = new DateTime(0);
        // double.MinValue is the most negative double, so any converted number replaces it.
        double maxDouble = double.MinValue;
        int cnt = 0;

        t.MoveFirst();
        while (!t.EOF())
        {
            if (IsIncluded(where))
            {
                object tmp = e.Evaluate();
                if (!C1.WPF.Document.Utils.IsNull(tmp))
                {
                    cnt++;
                    if (tmp is DateTime)
                    {
                        if (!seenDateTime || DateTime.Compare(maxDateTime, (DateTime)tmp) < 0)
                        {
                            maxDateTime = (DateTime)tmp;
                        }
                        seenDateTime = true;
                    } 
                    else
                    {
                        double tmpDouble;
                        if (ScriptEvaluator.TryGetDouble(tmp, node.Culture, false, out tmpDouble))
                        {
                            if (tmpDouble > maxDouble)
                            {
                                maxDouble = tmpDouble;
                            }
                            seenDouble = true;
                        } 
                        else
                        {
                            string tmpString = tmp.ToString();
                            if (maxString == null || node.Culture.CompareInfo.Compare(maxString, tmpString) < 0)
                            {
                                maxString = tmpString;
                            }
                        }
                    }
                }
            }
            t.MoveNext();
        }
        if (0 == cnt)
        {
            return 0;
        }
        if (seenDouble)
        {
            return maxDouble;
        }
        if (seenDateTime)
        {
            return maxDateTime;
        }
        return maxString;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Max; }
    }
}

/// <summary>
/// Arithmetic mean of the converted values; returns 0.0 rather than null when nothing converts. For
/// 2, 4 and 6 it is 12 / 3 = 4.
/// </summary>
internal class AverageAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt = 0;
        double sum = 0.0;
        double sumsq = 0.0;

        Accumulate(node, t, e, where, out cnt, out sum, out sumsq);
        return (cnt == 0 ? 0.0 : sum / cnt);
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Average; }
    }
}

/// <summary>
/// Counts included rows whose expression is neither null nor DBNull; the value does not need to be
/// numeric.
/// </summary>
internal class CountAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt = 0;

        t.MoveFirst();
        while (!t.EOF())
        {
            if (IsIncluded(where))
            {
                object tmp = e.Evaluate();
                if (tmp != null && tmp != DBNull.Value)
                {
                    cnt++;
                }
            }
            t.MoveNext();
        }
        return cnt;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Count; }
    }
}

/// <summary>
/// Counts distinct non-null values using the Hashtable's Equals and GetHashCode on the boxed
/// values. A boxed int 1 and a boxed double 1.0 are therefore separate keys, while equal strings
/// collapse to one.
/// </summary>
internal class CountDistinctAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        Hashtable hashvalues = new Hashtable();

        t.MoveFirst();
        while (!t.EOF())
        {
            if (IsIncluded(where))
            {
                object tmp = e.Evaluate();
                if (tmp != null && tmp != DBNull.Value)
                {
                    // Assigning by index instead of calling Add lets repeated values overwrite
                    // their entry without throwing.
                    hashvalues[tmp] = tmp;
                }
            }
            t.MoveNext();
        }
        return hashvalues.Count;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.CountDistinct; }
    }
}

/// <summary>
/// Difference between the largest and the smallest convertible value; null when none convert and 0
/// when only one does. For 3, 9 and 5 it returns 6.
/// </summary>
internal class RangeAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        double min = double.MaxValue;
        double max = double.MinValue;
        int cnt = 0;

        t.MoveFirst();
        while (!t.EOF())
        {
            double v;
            if (IsIncluded(where) && ScriptEvaluator.TryGetDouble(e.Evaluate(), node.Culture, false, out v))
            {
                cnt++;
                if (v < min)
                {
                    min = v;
                }
                if (v > max)
                {
                    max = v;
                }
            }
            t.MoveNext();
        }
        return (cnt == 0 ? (object)null : max - min);
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Range; }
    }
}

/// <summary>
/// Sample variance by the sums formula (sumsq - sum²/n) / (n - 1). For 2, 4 and 6 this is (56 -
/// 144/3) / 2 = 4. It needs at least two values; otherwise it returns null.
/// </summary>
internal class VarianceAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt;
        double sum, sumsq;
        Accumulate(node, t, e, where, out cnt, out sum, out sumsq);
        if (cnt > 1)
        {
            return ((sumsq - (sum * sum) / cnt) / (cnt - 1));
        }
        return null;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Variance; }
    }
}

/// <summary>
/// Population variance, dividing by n instead of n - 1: for 2, 4 and 6 it is 8 / 3 ≈ 2.667. Null
/// only when no value converts.
/// </summary>
internal class VariancePopulationAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt;
        double sum, sumsq;
        Accumulate(node, t, e, where, out cnt, out sum, out sumsq);
        if (cnt != 0)
        {
            return ((sumsq - (sum * sum) / cnt) / cnt);
        }
        return null;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.VariancePopulation; }
    }
}

/// <summary>
/// Treats the main expression as x and the extra operand as y, over the rows where both convert.
/// </summary>
internal class CovarianceAggregate : AggregateCalculator
{
    /// <summary>
    /// Calculates population covariance: SumXY/n.
    /// </summary>
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt;
        double sum_xy, sumsq_x, sumsq_y;
        AccumulatePairs(node, t, e, field, where, out cnt, out sum_xy, out sumsq_x, out sumsq_y);
        if (cnt == 0)
        {
            return null;
        }
        // For x = 1, 2, 3 and y = 2, 4, 6 this is 4 / 3 ≈ 1.333.
        return sum_xy / cnt;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Covariance; }
    }
}

/// <summary>
/// Weighted mean sum(value × weight) / sum(weight), with the main expression as the value and the
/// extra operand as the weight. For values 10 and 20 with weights 1 and 3 it gives (10 + 60) / 4 =
/// 17.5. Null when no row has both parts convertible.
/// </summary>
internal class WeightedAverageAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        double sum = 0.0, sumWeight = 0.0;
        int cnt = 0;
        t.MoveFirst();
        while (!t.EOF())
        {
            if (IsIncluded(where))
            {
                bool xIsValid = false; bool yIsValid = false;
                double xValue;
                if (ScriptEvaluator.TryGetDouble(e.Evaluate(), node.Culture, false, out xValue))
                {
                    xIsValid = true;
                }
                double yValue;
                if (ScriptEvaluator.TryGetDouble(field.Evaluate(), node.Culture, false, out yValue))
                {
                    yIsValid = true;
                }
                // Weights are summed only when the value on that row also converts.
                if (xIsValid && yIsValid)
                {
                    cnt++;
                    sum += xValue * yValue;
                    sumWeight += yValue;
                }
            }
            t.MoveNext();
        }
        if (cnt != 0)
        {
            return sum / sumWeight;
        }
        return null;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.WeightedAverage; }
    }
}

/// <summary>
/// Pearson correlation: the summed product of deviations divided by the square root of the product
/// of the summed squared deviations. For x = 1, 2, 3 and y = 2, 4, 6 it is 4 / √(2 × 8) = 1.
/// </summary>
internal class CorrelationAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt;
        double sum_xy, sumsq_x, sumsq_y;
        AccumulatePairs(node, t, e, field, where, out cnt, out sum_xy, out sumsq_x, out sumsq_y);
        if (cnt == 0)
        {
            return null;
        }
        // A constant series has zero spread, so the ratio is undefined and null is returned
        // instead of dividing by zero.
        if (sumsq_x == 0 || sumsq_y == 0)
        {
            return null;
        }
        return sum_xy / Math.Sqrt(sumsq_x * sumsq_y); 
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Correlation; }
    }
}

/// <summary>
/// Square root of the sample variance; for 2, 4 and 6 it is √4 = 2. Null with fewer than two
/// values.
/// </summary>
internal class StandardDeviationAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt;
        double sum, sumsq;
        Accumulate(node, t, e, where, out cnt, out sum, out sumsq);
        if (cnt > 1)
        {
            return Math.Sqrt((sumsq - (sum * sum) / cnt) / (cnt - 1));
        }
        return null;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.StandardDeviation; }
    }
}

/// <summary>
/// Square root of the population variance; for 2, 4 and 6 it is about √2.667 ≈ 1.633. Null when
/// nothing converts.
/// </summary>
internal class StandardDeviationPopulationAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        int cnt;
        double sum, sumsq;
        Accumulate(node, t, e, where, out cnt, out sum, out sumsq);
        if (cnt != 0)
        {
            return Math.Sqrt((sumsq - ((sum * sum) / cnt)) / cnt);
        }
        return null;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.StandardDeviationPopulation; }
    }
}

/// <summary>
/// Collects every filtered convertible value, then takes the middle of the sorted array.
/// </summary>
internal class MedianAggregate : AggregateCalculator
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        List<double> inputArray = new List<double>();
        t.MoveFirst();
        while (!t.EOF())
        {
            // Evaluate WHERE, skip row if false.
            double value;
            if (IsIncluded(where) && ScriptEvaluator.TryGetDouble(e.Evaluate(), node.Culture, false, out value))
            {
                inputArray.Add(value);
            }
            t.MoveNext();
        }
        return CalculateMedian(inputArray.ToArray());
    }

    /// <summary>
    /// Sorts the array in place. An even count averages the two middle elements, so 3, 1, 4, 2
    /// sorts to 1, 2, 3, 4 and returns (2 + 3) / 2 = 2.5. An odd count returns the middle element,
    /// and an empty array gives null.
    /// </summary>
    static object CalculateMedian(double[] value_array)
{
    Array.Sort(value_array);
    int size = value_array.Length;
    if (size == 0)
    {
        return null;
    }
    if (size % 2 == 0)
    {
        double dOne = value_array[(size / 2) - 1];
        double dTwo = value_array[(size / 2)];
        return (dOne + dTwo) / 2.0;
    }
    return value_array[size / 2];
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Median; }
    }
}

/// <summary>
/// Returns the first entry of NthMostFrequent's frequency ordering; null when no value converts.
/// </summary>
internal class ModeAggregate : ListAggregateBase
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        double[] valuesArray;
        CollectValues(node, t, e, where, out valuesArray);
        if (valuesArray.Length == 0)
        {
            return null;
        }
        // call the NthMostFrequent function
        return NthMostFrequentAggregate.FindNthMostFrequent(valuesArray, 1);
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.Mode; }
    }
}

/// <summary>
/// Returns the value ranked nth by how often it occurs among the filtered convertible values.
/// </summary>
internal class NthMostFrequentAggregate : ListAggregateBase
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        double nth;
        // The rank comes from the extra operand, evaluated once on the first row; if it does not
        // convert, the result is null and the values are never scanned.
        if (!TryEvaluateFirst(node, t, field, out nth))
        {
            return null;
        }
        // The cast truncates toward zero, so 2.9 asks for rank 2.
        int n = (int)nth;
        double[] valuesArray;
        CollectValues(node, t, e, where, out valuesArray);
        //call the NthMostFrequent function
        return FindNthMostFrequent(valuesArray, n);
    }

    /// <summary>
    /// Counts each distinct double, orders the entries by count with
    /// IntDirectionComparer.Descending and returns the key at position nth - 1. LINQ's OrderBy is
    /// stable, so values with equal counts keep the order in which the frequency map enumerates
    /// them.
    /// </summary>
    internal static object FindNthMostFrequent(double[] valuesArray, int nth)
    {
        if (valuesArray.Length == 0 || nth < 1)
        {
            return null;
        }
        FrequencyMap<double, int> VariableFrequencyTable = new FrequencyMap<double, int>();
        foreach (double element in valuesArray)
        {
            if (VariableFrequencyTable.ContainsKey(element))
            {
                VariableFrequencyTable[element] = VariableFrequencyTable[element] + 1;
            }
            else
            {
                VariableFrequencyTable[element] = 1;
            }
        }
        var orderedByFrequency = VariableFrequencyTable.OrderBy(x => x.Value, IntDirectionComparer.Descending).ToArray();
        // Ranks beyond the number of distinct values give null.
        if (nth < 1 || nth > orderedByFrequency.Length)
        {
            return null;
        }
        return orderedByFrequency[nth-1].Key;
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.NthMostFrequent; }
    }
}

/// <summary>
/// Shared helpers for aggregates that need the whole list of values rather than running sums.
/// </summary>
internal abstract class ListAggregateBase : AggregateCalculator
{
    /// <summary>
    /// Rewinds and evaluates the operand with the handler on the first row, so a row-dependent
    /// operand is read from that row only; returns false when the value does not convert to double.
    /// </summary>
    protected bool TryEvaluateFirst(ReportScriptContext node, DataHandler t, ScriptNode lec, out double parameter)
    {
        t.MoveFirst();
        return ScriptEvaluator.TryGetDouble(lec.Evaluate(), node.Culture, false, out parameter);
    }

    /// <summary>
    /// Gathers, in row order, each value that passes the filter and converts to double; the array
    /// is empty, never null, when nothing qualifies.
    /// </summary>
    protected void CollectValues(ReportScriptContext node, DataHandler handler, ScriptNode e, ScriptNode where, out double[] valuesArray)
    {
        List<double> inputArray = new List<double>();
        handler.MoveFirst();
        while (!handler.EOF())
        {
            // Evaluate WHERE, skip row if false.
            double inputValue;
            if (IsIncluded(where) && ScriptEvaluator.TryGetDouble(e.Evaluate(), node.Culture, false, out inputValue))
            {
                inputArray.Add(inputValue);
            }
            handler.MoveNext();
        }
        valuesArray = inputArray.ToArray();
    }
}

/// <summary>
/// Returns the element at index N - 1 after sorting with DoubleDirectionComparer.Descending.
/// Returns null when N does not convert or is below 1, and also when N exceeds the number of
/// values. Duplicate values are kept and each takes its own position.
/// </summary>
internal class NthLargestAggregate : ListAggregateBase
{
    protected override object ComputeResult(ReportScriptContext node, DataHandler t, ScriptNode e, ScriptNode field, ScriptNode where)
    {
        double nth;
        if (!TryEvaluateFirst(node, t, field, out nth))
        {
            return null;
        }
        int n = (int)nth;
        double[] valuesArray;
        CollectValues(node, t, e, where, out valuesArray);
        if (valuesArray.Length == 0 || n < 1 || n > valuesArray.Length)
        {
            return null;
        }
        Array.Sort(valuesArray, DoubleDirectionComparer.Descending);
        return valuesArray[n - 1];
    }

    public override AggregateFunctionInfo Descriptor
    {
        get { return AggregateFunctionInfo.NthLargest; }
    }
}
