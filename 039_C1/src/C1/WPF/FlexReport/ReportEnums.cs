namespace C1.WPF.FlexReport
{
    /// <summary>Alignment of a field's text.</summary>
    public enum FieldAlignEnum
    {
        LeftTop, CenterTop, RightTop, LeftMiddle, CenterMiddle, RightMiddle, LeftBottom, CenterBottom, RightBottom,
        General, JustTop, JustMiddle, JustBottom,
    }

    /// <summary>Alignment of a field's picture.</summary>
    public enum PictureAlignEnum
    {
        LeftTop, CenterTop, RightTop, LeftMiddle, CenterMiddle, RightMiddle, LeftBottom, CenterBottom, RightBottom,
    }

    /// <summary>How a picture is fitted into its field.</summary>
    public enum PictureScaleEnum { Clip, Stretch, Scale, Tile, Hide }

    /// <summary>Direction of a legacy field's text.</summary>
    public enum TextDirectionEnum { Normal, Up, Down }

    /// <summary>The kind of a report section.</summary>
    public enum SectionTypeEnum { Undefined = -1, Detail = 0, Header, Footer, PageHeader, PageFooter, GroupHeader1 }

    /// <summary>How a field follows the growth of the fields above it.</summary>
    public enum AnchorEnum { Top, Bottom, TopAndBottom }

    /// <summary>Whether a font is embedded in the documents.</summary>
    public enum FontEmbedType { None, Auto }

    /// <summary>Sort order of a chart data group.</summary>
    public enum SortEnum { None, Ascending, Descending }

    /// <summary>Sort direction of a sort definition.</summary>
    public enum SortDirection { Ascending, Descending }

    /// <summary>Check box drawn by a field.</summary>
    public enum CheckBoxEnum { NoCheckBox, CheckBox, RadioButton, CrossBox }

    /// <summary>Barcode symbology of a legacy field.</summary>
    public enum BarCodeEnum { None }

    /// <summary>Running sum of a field.</summary>
    public enum RunningSumEnum { NoRunningSum, SumOverGroup }

    /// <summary>Pages on which a page header or footer is printed.</summary>
    public enum HdrFtrEnum { AllPages, NotWithReportHdr, NotWithReportFtr, NotWithReportHdrFtr }

    /// <summary>Look of a check mark.</summary>
    public enum CheckMarkStyle { Standard, CheckBox, RadioButton, CrossBox, CustomSymbol, CustomImage }

    /// <summary>Pages on which a watermark is drawn.</summary>
    public enum WatermarkVisibility { AllPages, FirstPage, AllButFirstPage, Hide }

    /// <summary>What a picture holder holds.</summary>
    public enum PictureHolderType { Empty, Image, File, Url, Expression, UnparsedString }

    /// <summary>What a field shows.</summary>
    public enum FieldContentKind { None, NoView, Text, RichText, Picture, CheckBox, BarCode, Shape, Subreport }

    /// <summary>How report columns are filled.</summary>
    public enum ColumnLayoutEnum { Down, Across, Labels }

    /// <summary>How a section or field is split between pages.</summary>
    public enum SplitBehavior { SplitIfNeeded, KeepTogether, DoNotSplit, Never }

    /// <summary>How a section or field grows and shrinks with its content.</summary>
    public enum AutoSizeBehavior { None, CanGrow, CanShrink, GrowAndShrink }

    /// <summary>How grown and shrunk fields move the fields around them.</summary>
    public enum GrowShrinkModeEnum { C1Report, BestFit, Rows }

}
