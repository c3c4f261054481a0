using System;
using GrapeCity.Documents.Text;

/// <summary>
/// Position of a table written into a font.
/// </summary>
internal class TableRecord : IComparable<TableRecord>
{
    /// <summary/>
    internal TableTag Table;
    /// <summary/>
    internal int Offset;
    /// <summary/>
    internal int Length;

    /// <summary>
    /// Compares records by their table tags.
    /// </summary>
    public int CompareTo(TableRecord other)
    {
        // Records sort by the integer value of their tag, which gives the table directory its
        // order.
        return (int)this.Table - (int)other.Table;
    }

    /// <summary/>
    public TableRecord()
    {
    }
}
