// Stand-in for the chart core's enumerations (C1.Chart) that the report's chart fields store and hand to the chart.
// Only the called members.
namespace C1.Chart
{
    /// <summary>Axis tick-mark placement.</summary>
    public enum TickMark { None }

    /// <summary>Series stacking.</summary>
    public enum Stacking { None }

    /// <summary>Colour palettes.</summary>
    public enum Palette { Standard }

    /// <summary>Chart types.</summary>
    public enum ChartType { Column, Area }

    /// <summary>Positions of a legend, title or axis.</summary>
    public enum Position { Auto, Right, Left, Top, Bottom }

    /// <summary>How overlapping axis labels are handled.</summary>
    public enum OverlappingLabels { Auto }

    /// <summary>Axis label alignment.</summary>
    public enum AxisLabelAlignment { Center }

    /// <summary>Type of the values on an axis.</summary>
    public enum DataType { Number, DateTime, Numeric }

    /// <summary>Fit of a trend line.</summary>
    public enum FitType { Linear }

    /// <summary>Legend orientation.</summary>
    public enum Orientation { Auto }

    /// <summary>Data label position.</summary>
    public enum LabelPosition { None }

    /// <summary>Series symbol marker.</summary>
    public enum SymbolMarker { Auto }

    /// <summary>Series visibility.</summary>
    public enum SeriesVisibility { Visible }
}
