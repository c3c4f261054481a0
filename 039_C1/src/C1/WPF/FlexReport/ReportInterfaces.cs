using C1.WPF.FlexReport.FlexChart;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// An object whose script values and link targets report their changes to it, and that gives them the report
    /// context that compiles and evaluates their expressions.
    /// </summary>
    internal interface IChartBinding
    {
        /// <summary>Gets the script context of the report that holds the object, or null.</summary>
        ReportScriptContext ActiveReport { get; }
        /// <summary>Called when a part of the object changed.</summary>
        void OnObjectChanged(object obj);
    }

    /// <summary>
    /// The report parts that the report's group-footer repetition reads.
    /// </summary>
    internal interface IFlexReportSource
    {
        Section FooterSection { get; }
        DataScope DataScopeSource { get; }
    }

    /// <summary>
    /// The owner of a set of sub-report parameter values.
    /// </summary>
    public interface IReportParameterValuesOwner
    {
        C1FlexReport Report { get; }
    }

    /// <summary>
    /// A font that the report embeds in its documents.
    /// </summary>
    internal interface IEmbeddedFont
    {
    }
}

namespace C1.WPF.FlexReport.FlexChart
{
    /// <summary>
    /// A chart part that belongs to a chart field.
    /// </summary>
    internal interface IChartAxis
    {
        FlexChartFieldBase Field { get; }
    }
}
