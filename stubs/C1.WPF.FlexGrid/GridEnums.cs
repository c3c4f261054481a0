// Stand-in for the grid control's option enumerations (C1.WPF.FlexGrid): only the values 019_Olap names.
namespace C1.WPF.FlexGrid
{
    /// <summary>What the user may drag.</summary>
    public enum AllowDragging { None, Columns, Rows, Both }

    /// <summary>What the user may freeze.</summary>
    public enum AllowFreezing { None, Columns, Rows, Both }

    /// <summary>Which panels merge equal neighbouring cells.</summary>
    public enum AllowMerging { None, Cells, ColumnHeaders, RowHeaders, AllHeaders, All }

    /// <summary>How the user selects.</summary>
    public enum SelectionMode { None, Cell, CellRange, Row, RowRange, ListBox }

    /// <summary>Which header panels show.</summary>
    public enum HeadersVisibility { None, Column, Row, All }

    /// <summary>Where the new-row template shows.</summary>
    public enum NewRowPosition { None, Top, Bottom }

    /// <summary>Whether a cell is selected.</summary>
    public enum SelectedState { None, Selected, Cursor }

    /// <summary>How a grid is scaled onto printed pages.</summary>
    public enum ScaleMode { ActualSize, PageWidth, SinglePage }
}
