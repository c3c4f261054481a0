// Stand-in for the pivot engine's enumerations (C1.Olap), holding only the values that 019_Olap's panel, grid
// and editors name. The order of Subtotal, ConditionOperator and ConditionType is the order of the lists in
// 019's string table (SubtotalFuncs, Conditions, StyleConditions), which index them by value.
namespace C1.Olap
{
    /// <summary>
    /// Which totals the output table holds.
    /// </summary>
    public enum ShowTotals
    {
        /// <summary>No totals.</summary>
        None,
        /// <summary>Grand totals only.</summary>
        GrandTotals,
        /// <summary>Subtotals for every outer field and grand totals.</summary>
        Subtotals
    }

    /// <summary>
    /// The aggregate a value field shows.
    /// </summary>
    public enum Subtotal
    {
        /// <summary>Sum of the values.</summary>
        Sum,
        /// <summary>Number of values.</summary>
        Count,
        /// <summary>Mean of the values.</summary>
        Average,
        /// <summary>Largest value.</summary>
        Max,
        /// <summary>Smallest value.</summary>
        Min,
        /// <summary>First value.</summary>
        First,
        /// <summary>Last value.</summary>
        Last,
        /// <summary>Sample variance.</summary>
        Var,
        /// <summary>Population variance.</summary>
        VarP,
        /// <summary>Sample standard deviation.</summary>
        Std,
        /// <summary>Population standard deviation.</summary>
        StdP
    }

    /// <summary>
    /// The kind of a cube field; zero is a plain dimension attribute.
    /// </summary>
    public enum DimensionType
    {
        /// <summary>A dimension attribute.</summary>
        Dimension,
        /// <summary>A hierarchy.</summary>
        Hierarchy,
        /// <summary>A measure.</summary>
        Measure,
        /// <summary>A key performance indicator.</summary>
        Kpi
    }

    /// <summary>
    /// The comparison a filter condition makes.
    /// </summary>
    public enum ConditionOperator
    {
        /// <summary>No condition.</summary>
        None,
        /// <summary>Equal to the parameter.</summary>
        Equals,
        /// <summary>Not equal to the parameter.</summary>
        NotEquals,
        /// <summary>Greater than the parameter.</summary>
        GreaterThan,
        /// <summary>Greater than or equal to the parameter.</summary>
        GreaterThanOrEqualTo,
        /// <summary>Less than the parameter.</summary>
        LessThan,
        /// <summary>Less than or equal to the parameter.</summary>
        LessThanOrEqualTo,
        /// <summary>Text begins with the parameter.</summary>
        BeginsWith,
        /// <summary>Text ends with the parameter.</summary>
        EndsWith,
        /// <summary>Text contains the parameter.</summary>
        Contains,
        /// <summary>Text does not contain the parameter.</summary>
        DoesNotContain
    }

    /// <summary>
    /// How a conditional style's threshold is read.
    /// </summary>
    public enum ConditionType
    {
        /// <summary>The style is not applied.</summary>
        None,
        /// <summary>The threshold is an absolute value.</summary>
        Absolute,
        /// <summary>The threshold is a fraction of the range between the column's lowest and highest value.</summary>
        Percentage
    }
}
