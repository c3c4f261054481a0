/*
 * GroupShape2 of kind Table that also carries an integer cell grid and an array of column widths;
 * both are stored as the caller's array references, with no size checks against each other.
 */
using System.Drawing;

internal class TableShape : GroupShape2
{
	private int[,] _cells;
	private int[] _columnWidths;

	/// <summary>
	/// Unlike the other shapes, both corners default to (-1,-1), which gives a Width and Height of
	/// 0.
	/// </summary>
	public TableShape() : this(null, -1, -1, -1, -1) { }
	public TableShape(Point from, Point to) : this(null, from.X, from.Y, to.X, to.Y) { }
	public TableShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2) { }
	public TableShape(Canvas2 owner, int x1, int y1, int x2, int y2) : base(owner)
	{
		StartPoint = new Point(x1, y1);
		EndPoint = new Point(x2, y2);
	}
	public int[,] Cells
	{
		get { return _cells; }
		set { _cells = value; }
	}
	public int[] ColumnWidths
	{
		get { return _columnWidths; }
		set { _columnWidths = value; }
	}
	internal override ShapeKind Kind
	{
		get { return ShapeKind.Table; }
	}
	internal override ShapeCategory Category
	{
		get { return ShapeCategory.Shape; }
	}
}
