/// <summary>
/// Shape on a GroupShape2 base for ShapeKind.jzg that holds two points. The three canvas-free
/// constructors delegate to the canvas constructor and pass null. With no arguments, the start is
/// (0,0) and the end is (-1,-1).
/// </summary>
internal class PairShape29 : GroupShape2
{
	public PairShape29()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape29(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape29(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape29(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jzg;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
