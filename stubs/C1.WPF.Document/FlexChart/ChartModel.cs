// Stand-in for the document engine's chart model (C1.WPF.Document.FlexChart): the chart a report's chart field
// builds and hands to the renderer - titles, legend, axes, data labels, series and their values. It holds the
// settings; it draws nothing (the chart renderer is not rebuilt).
using System.Collections.Generic;
using System.Windows;
using C1.Chart;

namespace C1.WPF.Document.FlexChart
{
    /// <summary>Font and colours of a chart part.</summary>
    public class ChartStyle
    {
        public C1.WPF.Document.Util.Font Font { get; set; }
    }

    /// <summary>A title of a chart.</summary>
    public class ChartTitle
    {
        public string Content { get; set; }
        public bool Border { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public ChartStyle Style { get; } = new ChartStyle();
        public ChartStyle BorderStyle { get; } = new ChartStyle();
    }

    /// <summary>The legend of a chart.</summary>
    public class Legend
    {
        public string Title { get; set; }
        public Position Position { get; set; }
        public Orientation Orientation { get; set; }
        public ChartStyle Style { get; } = new ChartStyle();
        public ChartStyle TitleStyle { get; } = new ChartStyle();
    }

    /// <summary>An axis of a chart.</summary>
    public class Axis
    {
        public bool AxisLine { get; set; }
        public string Format { get; set; }
        public AxisLabelAlignment LabelAlignment { get; set; }
        public double LabelAngle { get; set; }
        public bool Labels { get; set; }
        public double LogBase { get; set; }
        public bool MajorGrid { get; set; }
        public TickMark MajorTickMarks { get; set; }
        public double MajorUnit { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
        public bool MinorGrid { get; set; }
        public TickMark MinorTickMarks { get; set; }
        public double MinorUnit { get; set; }
        public double Origin { get; set; }
        public OverlappingLabels OverlappingLabels { get; set; }
        public Position Position { get; set; }
        public bool Reversed { get; set; }
        public string Title { get; set; }
        public ChartStyle Style { get; } = new ChartStyle();
        public ChartStyle TitleStyle { get; } = new ChartStyle();
        public ChartStyle MajorGridStyle { get; } = new ChartStyle();
        public ChartStyle MinorGridStyle { get; } = new ChartStyle();
    }

    /// <summary>Base of the data labels of a chart.</summary>
    public abstract class DataLabelBase
    {
        public string Content { get; set; }
        public bool Border { get; set; }
        public bool ConnectingLine { get; set; }
        public double Offset { get; set; }
        public ChartStyle Style { get; } = new ChartStyle();
        public ChartStyle BorderStyle { get; } = new ChartStyle();
    }

    /// <summary>The data labels of a chart's points.</summary>
    public class DataLabel : DataLabelBase
    {
        public LabelPosition Position { get; set; }
    }

    /// <summary>The values of one column of a series.</summary>
    public class SeriesColumn
    {
        public DataType DataType { get; set; }
        public double[] Values { get; set; }
    }

    /// <summary>A series of a chart: its look and its value columns.</summary>
    public class Series
    {
        public string Text { get; set; }
        public ChartType? ChartType { get; set; }
        public SeriesVisibility Visibility { get; set; }
        public SymbolMarker SymbolMarker { get; set; }
        public double SymbolSize { get; set; }
        public C1Hyperlink Hyperlink { get; set; }
        public TrendLineCalculator TrendLineCalculator { get; set; }
        public ChartStyle Style { get; } = new ChartStyle();
        public ChartStyle AltStyle { get; } = new ChartStyle();
        public ChartStyle SymbolStyle { get; } = new ChartStyle();
        public IList<SeriesColumn> Columns { get; } = new List<SeriesColumn>();
    }

    /// <summary>The visual options of a chart.</summary>
    public class ChartOptions
    {
    }

    /// <summary>Base of the charts: titles, legend, plot style and palette.</summary>
    public abstract class ChartBase
    {
        public ChartTitle Header { get; } = new ChartTitle();
        public ChartTitle Footer { get; } = new ChartTitle();
        public Legend Legend { get; } = new Legend();
        public ChartStyle PlotStyle { get; } = new ChartStyle();
        public Palette Palette { get; set; }
    }

    /// <summary>A chart of series over x items.</summary>
    public class Chart : ChartBase
    {
        public ChartType ChartType { get; set; }
        public Stacking Stacking { get; set; }
        public bool Rotated { get; set; }
        public Thickness PlotMargin { get; set; }
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public DataLabel DataLabel { get; } = new DataLabel();
        public ChartOptions Options { get; } = new ChartOptions();
        public IList<Series> Series { get; } = new List<Series>();
        public IList<object> XItems { get; set; }
    }
}
