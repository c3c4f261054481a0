// Stand-in for the preview engine's enums (outside code): the values its layout, tables and styles use.

namespace C1.C1Preview
{
    /// <summary>Measurement units.</summary>
    public enum UnitTypeEnum
    {
        Document,
        Pixel,
        Point,
        Inch,
        Mm,
        Cm,
        Twip
    }

    public enum AlignHorzEnum
    {
        Left,
        Center,
        Right,
        Justify,
        JustifyChars
    }

    public enum AlignVertEnum
    {
        Top,
        Center,
        Bottom,
        Justify,
        Spread,
        Default
    }

    public enum TabAlignmentEnum
    {
        Left,
        Center,
        Right,
        Decimal
    }

    /// <summary>Where text sits relative to its baseline.</summary>
    public enum TextPositionEnum
    {
        Normal,
        Superscript,
        Subscript
    }

    public enum WordWrapMode
    {
        Normal,
        None,
        Character
    }

    public enum PageBreakBehaviorEnum
    {
        Default,
        MustBreak,
        NoBreak
    }

    public enum TableSizingModeEnum
    {
        Default,
        Auto,
        Fixed
    }

    public enum SplitBehaviorEnum
    {
        Never,
        SplitIfNeeded,
        SplitIfLarge,
        SplitNewPage
    }

    public enum StretchRowEnum
    {
        Default,
        NoStretch,
        LastVectorOnPage,
        AllVectors
    }

    public enum StretchColumnEnum
    {
        Default,
        NoStretch,
        LastVectorOnPage,
        AllVectors
    }

    /// <summary>How a table row or column stretches (StretchRowEnum and StretchColumnEnum share its values).</summary>
    public enum StretchKind
    {
        Default,
        NoStretch,
        LastVectorOnPage,
        AllVectors
    }

    public enum SortDirectionEnum
    {
        Ascending,
        Descending
    }

    /// <summary>The kind of a problem found while a document is generated.</summary>
    public enum GenerateErrorEnum
    {
        General,
        LayoutChange,
        MissingReference
    }

    /// <summary>The direction render objects flow on a page.</summary>
    public enum PageDirectionEnum
    {
        Vertical,
        Horizontal
    }

    /// <summary>The visit state of a hyperlink.</summary>
    [System.Flags]
    public enum C1HyperlinkStateEnum
    {
        Normal = 0,
        Visited = 1,
        Hover = 2,
        Active = 4
    }

    /// <summary>The user actions an input action runs on.</summary>
    public enum UserActionEnum
    {
        None,
        Click,
        Enter,
        Leave,
        MouseDown,
        MouseUp,
        MouseEnter,
        MouseLeave
    }
}
