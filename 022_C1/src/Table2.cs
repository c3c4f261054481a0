/*
 * Table node of the RTF model holding a collection of rows of cells, plus layout settings such as
 * alignment, auto-fit, column widths and a table style. After the rows are read, AlignColumns
 * builds a common column grid: it gathers the distinct right cell boundaries, pads short rows,
 * splits cells that cover several columns, extends vertical merges and gives cells with unusual
 * widths a fixed width. Write emits the rows directly, or uses the nested form when there is an
 * enclosing paragraph format; ReadNestedRows reads that nested form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

/// <summary>
/// A table made of rows of cells.
/// </summary>
internal class Table2 : ContainerBase, IReadable, IElementStore
{
    // Declarations

    // The rows of the table.
    private RowCollection2 rowCol;

    // The style applied to this table.
    private TableStyle tableStyle;

    // This table's alignment.
    private ContentAlignment alignment;

    private bool autoFit;

    private bool wrap;

    private int columnIndex;

    /// <summary>
    /// Set from the constructor's cell count and overwritten by AlignColumns.
    /// </summary>
    private int columnCount;

    private float preferredWidth;

    private float cellWidth;

    private List<float> columnWidths;

    /// <summary>
    /// Construct a table.
    /// </summary>
    public Table2(int rowCount, int cellCount)
    {
        // Init does not touch rowCol, so it can run before the collection exists; each row is
        // built with the given cell count, which also becomes the column count.
        Init();
        rowCol = new RowCollection2(this);
        for (int i = 0; i < rowCount; i++) { rowCol.Add(new TableRow2(Rows, cellCount)); }
        columnCount = cellCount;
    }

    /// <summary>
    /// Construct a table.
    /// </summary>
    internal Table2(RtfNode2 owner)
        : base(owner)
    {
        rowCol = new RowCollection2(this);
        Init();
    }

    //Init this instance.
    private void Init()
    {
        columnWidths = new List<float>();
        autoFit = false;
        columnIndex = -1;
    }

    public bool AutoFit
    {
        get
        {
            return autoFit;
        }
        set
        {
            autoFit = value;
        }
    }

    public bool Wrap
    {
        get
        {
            return wrap;
        }
        set
        {
            wrap = value;
        }
    }

    public int ColumnIndex
    {
        get
        {
            return columnIndex;
        }
        set
        {
            columnIndex = value;
        }
    }

    /// <summary>
    /// Number of columns in this table.
    /// </summary>
    public int ColumnCount
    {
        get
        {
            return columnCount;
        }
        internal set
        {
            columnCount = value;
        }
    }

    /// <summary>
    /// The rows of this table.
    /// </summary>
    public RowCollection2 Rows
    {
        get
        {
            return rowCol;
        }
    }

    /// <summary>
    /// Gets a cell of this table, or null when it does not exist.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Cell")]
    public RtfParagraphFormat this[int row, int col]
    {
        get
        {
            // Indexes are expected to be non-negative; a row or cell index past the end returns
            // null.
            if (row < rowCol.Length && col < rowCol[row].Cells.Length)
                return rowCol[row].Cells[col];
            return null;
        }
    }

    public TableStyle TableStyle
    {
        get
        {
            return this.tableStyle;
        }

        set
        {
            this.tableStyle = value;
        }
    }

    /// <summary>
    /// The alignment of this table.
    /// </summary>
    public ContentAlignment Alignment
    {
        get
        {
            return this.alignment;
        }

        set
        {
            this.alignment = value;
        }
    }

    internal float CellWidth
    {
        get
        {
            return cellWidth;
        }
        set
        {
            cellWidth = value;
        }
    }

    internal List<float> ColumnWidths
    {
        get
        {
            return columnWidths;
        }
    }

    internal float PreferredWidth
    {
        get
        {
            return preferredWidth;
        }
        set
        {
            preferredWidth = value;
        }
    }

    /// <summary>
    /// The nesting level of this table.
    /// </summary>
    internal int NestingLevel
    {
        get
        {
            // Counts enclosing Table2 ancestors, so a table inside one other table is at level 2.
            return 1 + CountAncestors(typeof(Table2));
        }
    }

    internal override void Read(RtfReader reader)
    {
        // Columns are aligned only after all rows have been read.
        rowCol.Read(reader);
        AlignColumns();
    }

    internal override void Write(RtfWriter writer)
    {
        writer.OpenGroup();
        // With an enclosing paragraph format the nested form is written; otherwise the rows write
        // themselves.
        if (EnclosingParagraphFormat != null)
        {
            WriteNested(writer);
        }
        else
        {
            rowCol.Write(writer);
        }
        writer.CloseGroup();
    }

    internal override void Read(XmlReader reader)
    {
    }

    internal override void Write(XmlWriter xmlWriter)
    {
    }

    internal override void Read(TextReader textReader)
    {
    }

    internal override void Write(TextWriter textWriter)
    {
        rowCol.Write(textWriter);
    }

    public override bool IsEmpty
    {
        get
        {
            // Empty when there is no row collection or it holds no rows.
            return rowCol == null || rowCol.Length == 0;
        }
    }

    internal override void Reset()
    {
        base.Reset();
        // The row collection is kept but emptied. Init resets auto-fit, the column index and the
        // width list, while alignment, wrap, style and column count keep their values.
        rowCol.Clear();
        Init();
    }

    internal override void Apply(DocumentSettings settings)
    {
        // The style is added only when it has a name and is not already in the document's styles,
        // so several tables sharing one style add it once; Add then numbers it if its id is
        // negative.
        if (this.tableStyle != null && !string.IsNullOrEmpty(this.tableStyle.Name) && !settings.Document.Styles.Contains(this.tableStyle))
        {
            this.tableStyle.RegisterColors(settings);
            settings.Document.Styles.Add(this.tableStyle);
        }
        rowCol.RegisterColors(settings);
        base.Apply(settings);
    }

    /// <summary>
    /// Lines up the cells of all rows on a common set of column boundaries.
    /// </summary>
    internal void AlignColumns()
    {
        // Boundaries closer than a quarter unit count as the same column edge, so 1440 and 1440.2
        // merge.
        const float tolerance = 0.25f;
        List<float> boundaries = new List<float>();
        int rowCount = rowCol.Length;
        int maxCells = 0;

        // collect the distinct right boundaries of all cells
        for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
        {
            int cellCount = rowCol[rowIndex].Cells.Length;
            maxCells = Math.Max(maxCells, cellCount);
            for (int cellIndex = 0; cellIndex < cellCount; cellIndex++)
            {
                RtfParagraphFormat cell = rowCol[rowIndex].Cells[cellIndex];
                // Horizontal continuation cells add no boundaries of their own.
                if (cell.MergeState == CellMergeState.HorizontalContinuation)
                    continue;
                float boundary = cell.RightBoundary;
                // Boundaries are kept in the order they are first seen, not sorted.
                if (!boundaries.Exists(known => Math.Abs(known - boundary) < tolerance))
                    boundaries.Add(boundary);
            }
        }

        // The column count is the larger of the widest row and the number of distinct boundaries.
        // Missing boundaries repeat the last one, so three boundaries and a four-cell row give a
        // fourth boundary equal to the third.
        columnCount = maxCells = Math.Max(maxCells, boundaries.Count);
        while (boundaries.Count < maxCells)
            boundaries.Add(boundaries[boundaries.Count - 1]);

        for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
        {
            TableRow2 row = rowCol[rowIndex];

            // pad short rows up to the column count
            for (int col = row.Cells.Length; col < maxCells; col++)
            {
                // A filler takes the next boundary and its width back to the previous one; rows
                // reaching here are expected to have at least one cell, since col - 1 indexes the
                // boundary list.
                RtfParagraphFormat filler = new RtfParagraphFormat(row.Cells);
                filler.RightBoundary = boundaries[col];
                filler.Width = filler.RightBoundary - boundaries[col - 1];
                row.Cells.Add(filler);
            }

            for (int col = 0; col < maxCells; col++)
            {
                RtfParagraphFormat cell = row.Cells[col];
                CellMergeState state = cell.MergeState;

                if (cell.IsPrimary)
                {
                    // find the column where this cell ends and split it across the columns it covers
                    int end = col;
                    // Searching from col for the first boundary within tolerance of the cell's
                    // right edge finds where the cell ends.
                    while (end < boundaries.Count && Math.Abs(boundaries[end] - cell.RightBoundary) >= tolerance)
                    {
                        DocumentSettings.Assert(end < maxCells);
                        end++;
                    }

                    for (int i = col; i < end; i++)
                        row.Cells.Insert(col + 1, new RtfParagraphFormat(row.Cells));

                    // With boundaries 100, 200 and 300 and a cell in column 0 ending at 300, end
                    // becomes 2, two cells are inserted and span is 3. With width 300 and paddings
                    // of 10 each, gap is 20 and each of the three cells gets (300 - 40) / 3, about
                    // 86.7.
                    int span = end - col + 1;
                    cell.SetSpan(1, span);
                    if (span > 1)
                    {
                        float gap = row.LeftPadding + row.RightPadding;
                        float spanWidth = (cell.Width - gap * (span - 1)) / span;
                        for (int i = 0; i < span; i++)
                            row.Cells[col + i].Width = spanWidth;
                    }
                }

                if (state == CellMergeState.VerticalContinuation)
                {
                    // extend the vertical span of the cell this one continues
                    int distance = 1;
                    // Walks up the same column to the nearest primary cell and grows its row span
                    // to cover this row, so a primary cell two rows above gets span 3.
                    while (!rowCol[rowIndex - distance].Cells[col].IsPrimary)
                    {
                        DocumentSettings.Assert(distance < rowIndex);
                        distance++;
                    }
                    RtfParagraphFormat top = rowCol[rowIndex - distance].Cells[col];
                    DocumentSettings.Assert(cell.ColumnSpan == top.ColumnSpan);
                    top.SetSpan(distance + 1, top.ColumnSpan);
                }
            }

            // largest number of other cells sharing a cell's width
            int mostShared = 0;
            // mostShared is the largest number of other cells whose width matches a cell's width
            // within tolerance; widths 50, 50, 50 and 80 give 2.
            for (int col = 0; col < maxCells; col++)
            {
                float width = row.Cells[col].Width;
                int shared = 0;
                for (int other = 0; other < maxCells; other++)
                {
                    if (other != col && Math.Abs(width - row.Cells[other].Width) < tolerance)
                        shared++;
                }
                mostShared = Math.Max(shared, mostShared);
            }

            // fix the width of cells whose width stands out
            for (int col = 0; col < maxCells; col++)
            {
                RtfParagraphFormat cell = row.Cells[col];
                float width = cell.Width;
                int shared = 0;
                int fixedCount = 0;
                for (int other = 0; other < maxCells; other++)
                {
                    if (other == col)
                        continue;
                    // Cells already fixed count toward fixedCount instead of shared.
                    if (row.Cells[other].IsFixedWidth)
                        fixedCount++;
                    else if (Math.Abs(width - row.Cells[other].Width) < tolerance)
                        shared++;
                }

                // A cell is fixed when at most half the others share its width, not every other
                // cell is fixed, and its width is unique or less common than the most common one.
                // In 50, 50, 50, 80, the 80 cell has shared 0 and is fixed; each 50 has shared 2,
                // which equals mostShared, so it stays.
                if (shared <= maxCells / 2 && fixedCount != maxCells - 1 && (shared == 0 || shared < mostShared))
                    cell.CellWidth = width;
            }
        }
    }

    /// <summary>
    /// Reads the rows of a nested table.
    /// </summary>
    internal void ReadNestedRows(RtfReader reader)
    {
        // Reader position at entry; the default branch below ends the read once the index falls
        // before it.
        int startIndex = reader.Index;
        do
        {
            TableRow2 row = new TableRow2(rowCol);
            bool readingCells = true;
            // Once nonesttables is seen, every token at or after its index takes the skip branch.
            int skipFrom = int.MaxValue;
            while (readingCells)
            {
                // nestrow, skipped tokens and tokens past skipFrom are stepped over; running out
                // of tokens ends the read.
                if (reader.Name == "nestrow" || reader.Index >= skipFrom || reader.IsSkipped)
                {
                    if (reader.ReadNext(false, false))
                        continue;
                    return;
                }
                if (reader.Name == "nonesttables")
                {
                    skipFrom = reader.Index;
                    if (reader.ReadNext(false, false))
                        continue;
                    return;
                }

                // Taken before the cell reads, so a plain cell control can rewind the reader to
                // this group and return.
                int groupId = reader.GroupId;
                skipFrom = int.MaxValue;
                RtfParagraphFormat cell = new RtfParagraphFormat(row.Cells);
                cell.ReadCell(reader);
                // The element ReadCell stops on decides the next step. row or trowd ends the cell
                // loop; nesttableprops is consumed together with following trowd words and then
                // unread; nestcell keeps the cell; cell rewinds and returns. Tokens of other kinds
                // drop the cell and loop again.
                if (reader.CurrentKind == TokenKind.Element)
                {
                    switch (reader.Name)
                    {
                        case "row":
                        case "trowd":
                            readingCells = false;
                            continue;
                        case "nesttableprops":
                            while (reader.Name == "nesttableprops" || reader.Name == "trowd")
                                reader.ReadNext(false, false);
                            reader.Unread();
                            readingCells = false;
                            continue;
                        case "nestcell":
                            row.Cells.Add(cell);
                            reader.ReadNext(false, false);
                            continue;
                        case "cell":
                            reader.Rewind(groupId);
                            return;
                        default:
                            if (reader.Index >= startIndex)
                                continue;
                            return;
                    }
                }
            }

            // The row is kept only when CellCount was above zero before ReadRtf read its
            // properties.
            int cellCount = row.CellCount;
            row.ReadRtf(reader);
            if (cellCount > 0)
                rowCol.Add(row);
            if (!reader.ReadNext(false, false))
                return;
        }
        while (reader.IsGroupStart || (reader.IsGroupEnd || (reader.Name == "trowd" || reader.Name == "nestrow")));
        reader.Unread();
    }

    private void WriteNested(RtfWriter writer)
    {
        // Each row is written as its cell contents, then an ignorable nesttableprops group with
        // the row definition, then a nonesttables group holding a par.
        for (int r = 0; r < rowCol.Length; r++)
        {
            TableRow2 row = rowCol[r];
            int c = 0;
            while (c < row.Cells.Length)
            {
                RtfParagraphFormat cell = row.Cells[c];
                cell.WriteContent(writer);
                // c advances by the primary cell's column span, at least 1, so the columns a span
                // covers are not written again; a cell spanning 3 at column 0 moves c to 3.
                if (!cell.IsPrimary)
                    cell = cell.MergeOwner;
                c += Math.Max(cell.ColumnSpan, 1);
            }
            writer.OpenIgnorableGroup();
            writer.WriteControl("nesttableprops");
            row.WriteRtf(writer);
            writer.CloseGroup();
            writer.OpenGroup();
            writer.WriteControl("nonesttables");
            writer.WriteControl("par");
            writer.CloseGroup();
        }

        // this allows close-up of table by decrement of level of par (if previously incremented by a table cell)
        ChildList parentList = Parent as ChildList;
        // Applies only when the parent is a ChildList whose Find does not return this table; itap
        // is written when the paragraph-format depth is above 1.
        if (parentList != null && parentList.Find(this) == null)
        {
            writer.WriteControl("pard");
            writer.WriteControl("intbl");
            int level = Parent.CountAncestors(typeof(RtfParagraphFormat));
            if (level > 1)
                writer.WriteControl("itap", level);
            writer.WriteSeparator();
        }
    }
}
