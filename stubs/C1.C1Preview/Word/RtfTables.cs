// Stand-in for the RTF document library's table rows and cells (outside code): rows read from and
// written as \trowd ... \row, cells with their right boundary (\cellx), merge state and content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>How a cell takes part in a merge.</summary>
internal enum CellMergeState
{
    None,
    HorizontalStart,
    HorizontalContinuation,
    VerticalStart,
    VerticalContinuation
}

/// <summary>
/// A table cell: its right boundary and width in points, its span and merge state, and its content
/// (paragraphs). Cells of a merge after the first (not primary) point at the first one.
/// </summary>
internal class RtfParagraphFormat : RtfShadedBorders
{
    private int _rowSpan = 1;
    private int _columnSpan = 1;

    internal RtfParagraphFormat(RtfNode2 owner)
        : base(owner)
    {
        Children = new ChildList(this);
    }

    internal ChildList Children { get; private set; }

    internal float RightBoundary { get; set; }

    internal float Width { get; set; }

    /// <summary>The preferred width (\clwWidth), 0 when none.</summary>
    internal float CellWidth { get; set; }

    internal bool IsFixedWidth
    {
        get { return CellWidth > 0; }
    }

    internal CellMergeState MergeState { get; set; }

    internal bool IsPrimary
    {
        get { return MergeState != CellMergeState.HorizontalContinuation && MergeState != CellMergeState.VerticalContinuation; }
    }

    /// <summary>The first cell of the merge this cell continues.</summary>
    internal RtfParagraphFormat MergeOwner { get; set; }

    internal int ColumnSpan
    {
        get { return _columnSpan; }
    }

    internal int RowSpan
    {
        get { return _rowSpan; }
    }

    internal void SetSpan(int rows, int columns)
    {
        _rowSpan = rows;
        _columnSpan = columns;
    }

    /// <summary>Reads the cell's definition words (\clmgf, \clvmrg, \clwWidth, \cellx...) and its paragraphs up to \cell or \nestcell.</summary>
    internal void ReadCell(RtfReader reader)
    {
        while (reader.Read(false, false))
        {
            switch (reader.Kind)
            {
                case TokenKind.Element:
                case TokenKind.Property:
                    switch (reader.Name)
                    {
                        case "cell":
                        case "nestcell":
                        case "row":
                        case "trowd":
                        case "nesttableprops":
                            return;
                        case "clmgf":
                            MergeState = CellMergeState.HorizontalStart;
                            continue;
                        case "clmrg":
                            MergeState = CellMergeState.HorizontalContinuation;
                            continue;
                        case "clvmgf":
                            MergeState = CellMergeState.VerticalStart;
                            continue;
                        case "clvmrg":
                            MergeState = CellMergeState.VerticalContinuation;
                            continue;
                        case "clwWidth":
                            CellWidth = ((ControlWordWithParameterNode)reader.Node).Parameter / 20f;
                            continue;
                        case "cellx":
                            RightBoundary = ((ControlWordWithParameterNode)reader.Node).Parameter / 20f;
                            continue;
                        case "pard":
                            Paragraph paragraph = new Paragraph(this);
                            paragraph.ReadRtf(reader);
                            Children.Add(paragraph);
                            continue;
                    }
                    continue;
                case TokenKind.Text:
                    Paragraph text = new Paragraph(this);
                    text.Add(new TextElement(text, reader.Value));
                    Children.Add(text);
                    continue;
            }
        }
    }

    /// <summary>Writes the cell's content followed by \cell.</summary>
    internal void WriteContent(RtfWriter writer)
    {
        Children.WriteRtf(writer);
        writer.WriteControl("cell");
    }

    /// <summary>Writes the cell's definition: merge words, preferred width and right boundary.</summary>
    internal void WriteDefinition(RtfWriter writer)
    {
        switch (MergeState)
        {
            case CellMergeState.HorizontalStart: writer.WriteControl("clmgf"); break;
            case CellMergeState.HorizontalContinuation: writer.WriteControl("clmrg"); break;
            case CellMergeState.VerticalStart: writer.WriteControl("clvmgf"); break;
            case CellMergeState.VerticalContinuation: writer.WriteControl("clvmrg"); break;
        }
        if (CellWidth > 0)
            writer.WriteControl("clwWidth", (int)Math.Round(CellWidth * 20));
        writer.WriteControl("cellx", (int)Math.Round(RightBoundary * 20));
    }

    internal override void ReadRtf(RtfReader reader)
    {
        ReadCell(reader);
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        WriteContent(writer);
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter writer)
    {
        Children.WriteXml(writer);
    }

    internal override void ReadText(TextReader reader)
    {
    }

    internal override void WriteText(TextWriter writer)
    {
        Children.WriteText(writer);
        writer.Write('\t');
    }
}

/// <summary>The cells of a row.</summary>
internal class CellCollection2 : CollectionBase2
{
    internal CellCollection2(RtfNode2 owner)
        : base(owner)
    {
    }

    public new RtfParagraphFormat this[int index]
    {
        get { return (RtfParagraphFormat)base[index]; }
    }
}

/// <summary>
/// A table row: its cells and its row properties (\trgaph padding, \trrh height), read from and
/// written as "\trowd [cell definitions] [cell contents] \row".
/// </summary>
internal class TableRow2 : ElementBase
{
    internal TableRow2(RowCollection2 rows)
        : base(rows)
    {
        Cells = new CellCollection2(this);
    }

    internal TableRow2(RowCollection2 rows, int cellCount)
        : this(rows)
    {
        for (int i = 0; i < cellCount; i++)
            Cells.Add(new RtfParagraphFormat(Cells));
    }

    internal CellCollection2 Cells { get; private set; }

    internal int CellCount
    {
        get { return Cells.Length; }
    }

    internal float LeftPadding { get; set; }

    internal float RightPadding { get; set; }

    internal float Height { get; set; }

    /// <summary>Takes the reader's control word when it is a row property.</summary>
    internal bool TryReadProperty(RtfReader reader)
    {
        ControlWordWithParameterNode parameter = reader.Node as ControlWordWithParameterNode;
        switch (reader.Name)
        {
            case "trgaph":
                LeftPadding = RightPadding = parameter != null ? parameter.Parameter / 20f : 0f;
                return true;
            case "trpaddl":
                LeftPadding = parameter != null ? parameter.Parameter / 20f : 0f;
                return true;
            case "trpaddr":
                RightPadding = parameter != null ? parameter.Parameter / 20f : 0f;
                return true;
            case "trrh":
                Height = parameter != null ? parameter.Parameter / 20f : 0f;
                return true;
        }
        return false;
    }

    /// <summary>Writes the preferred widths of the cells that have one.</summary>
    internal void WriteCellWidth(RtfWriter writer)
    {
        for (int i = 0; i < Cells.Length; i++)
        {
            if (Cells[i].CellWidth > 0)
                writer.WriteControl("clwWidth", (int)Math.Round(Cells[i].CellWidth * 20));
        }
    }

    /// <summary>Reads the row properties and cell definitions up to \row.</summary>
    internal override void ReadRtf(RtfReader reader)
    {
        int cell = 0;
        while (reader.Read(false, false))
        {
            if (reader.Kind != TokenKind.Element && reader.Kind != TokenKind.Property)
                continue;
            if (reader.Name == "row" || reader.Name == "nestrow")
                return;
            if (TryReadProperty(reader))
                continue;
            if (reader.Name == "cellx")
            {
                if (cell >= Cells.Length)
                    Cells.Add(new RtfParagraphFormat(Cells));
                Cells[cell++].RightBoundary = ((ControlWordWithParameterNode)reader.Node).Parameter / 20f;
            }
        }
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        writer.WriteControl("trowd");
        writer.WriteControl("trgaph", (int)Math.Round(LeftPadding * 20));
        if (Height != 0)
            writer.WriteControl("trrh", (int)Math.Round(Height * 20));
        for (int i = 0; i < Cells.Length; i++)
            Cells[i].WriteDefinition(writer);
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter writer)
    {
        Cells.WriteXml(writer);
    }

    internal override void ReadText(TextReader reader)
    {
    }

    internal override void WriteText(TextWriter writer)
    {
        Cells.WriteText(writer);
        writer.WriteLine();
    }

    internal override void RegisterColors(DocumentSettings table)
    {
        Cells.RegisterColors(table);
    }
}

/// <summary>The rows of a table.</summary>
internal class RowCollection2 : CollectionBase2
{
    internal RowCollection2(RtfNode2 owner)
        : base(owner)
    {
    }

    public new TableRow2 this[int index]
    {
        get { return (TableRow2)base[index]; }
    }

    /// <summary>Reads rows while the reader is on \trowd.</summary>
    internal override void Read(RtfReader reader)
    {
        do
        {
            TableRow2 row = new TableRow2(this);
            row.ReadRtf(reader);
            if (row.CellCount > 0)
                Add(row);
            if (!reader.Read(false, false))
                return;
        }
        while (reader.Name == "trowd");
        reader.Unread();
    }

    internal override void Write(RtfWriter writer)
    {
        for (int r = 0; r < Length; r++)
        {
            TableRow2 row = this[r];
            row.WriteRtf(writer);
            for (int c = 0; c < row.Cells.Length; c++)
                row.Cells[c].WriteContent(writer);
            writer.WriteControl("row");
        }
    }
}
