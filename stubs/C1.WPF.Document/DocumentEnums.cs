// Stand-in for the document engine's layout enumerations (C1.WPF.Document) that the report hands to its render
// objects. Only the called members.
namespace C1.WPF.Document
{
    /// <summary>How a render object's borders are drawn when it is split.</summary>
    public enum BordersSplitMode { None, Each }

    /// <summary>Text direction.</summary>
    public enum WritingMode { Auto, LeftRight }

    /// <summary>How text is fitted into its box.</summary>
    public enum TextFitMode { None }

    /// <summary>Horizontal image alignment.</summary>
    public enum ImageAlignHorzEnum { Left, Center, Right }

    /// <summary>Vertical image alignment.</summary>
    public enum ImageAlignVertEnum { Top, Center, Bottom }

    /// <summary>Alignment of a barcode in its box.</summary>
    public enum BarcodeAlign { Near, Center, Far }

    /// <summary>Line style of a border.</summary>
    public enum BorderStyleEnum { None }




    /// <summary>Page and column breaks around an object.</summary>
    public enum ForcePageBreakEnum { None, Before, After, PageBefore, PageAfter, PageBeforeAndAfter }

    /// <summary>The device whose metrics lay out text.</summary>
    public enum MeasurementDevice { Screen }
}

namespace C1.WPF.Document.Util
{
    /// <summary>Format of an embedded font.</summary>
    public enum EmbeddedFontFormat { OpenType }
}

namespace C1.WPF.Document.FlexChart
{
    /// <summary>Horizontal alignment of a chart title.</summary>
    public enum HorizontalAlignment { Left, Center, Right }
}
