// Stand-in for the grid control's cell range (C1.WPF.FlexGrid.CellRange): a rectangle of rows and columns.
using System;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// A range of cells from (Row, Column) to (Row2, Column2).
    /// </summary>
    public partial struct CellRange : IEquatable<CellRange>
    {
        public int Row;
        public int Column;
        public int Row2;
        public int Column2;

        public CellRange(int row, int col) : this(row, col, row, col)
        {
        }

        public CellRange(int row, int col, int row2, int col2)
        {
            Row = row;
            Column = col;
            Row2 = row2;
            Column2 = col2;
        }

        public int TopRow { get { return Math.Min(Row, Row2); } }
        public int BottomRow { get { return Math.Max(Row, Row2); } }
        public int LeftColumn { get { return Math.Min(Column, Column2); } }
        public int RightColumn { get { return Math.Max(Column, Column2); } }
        public bool IsValid { get { return Row > -1 && Column > -1 && Row2 > -1 && Column2 > -1; } }
        public bool IsSingleCell { get { return Row == Row2 && Column == Column2; } }

        public bool Contains(int row, int col)
        {
            return row >= TopRow && row <= BottomRow && col >= LeftColumn && col <= RightColumn;
        }

        public bool Equals(CellRange other)
        {
            return Row == other.Row && Column == other.Column && Row2 == other.Row2 && Column2 == other.Column2;
        }

        public override bool Equals(object obj)
        {
            return obj is CellRange && Equals((CellRange)obj);
        }

        public override int GetHashCode()
        {
            return Row ^ (Column << 8) ^ (Row2 << 16) ^ (Column2 << 24);
        }

        public static bool operator ==(CellRange a, CellRange b) { return a.Equals(b); }
        public static bool operator !=(CellRange a, CellRange b) { return !a.Equals(b); }
    }
}
