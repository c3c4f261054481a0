/// <summary>
/// Shape deriving from GroupShape2 that reports ShapeKind.jyv and holds a start and an end point.
/// Every constructor path reaches the canvas constructor, passing null where no canvas is supplied.
/// No arguments give (0,0) and (-1,-1).
/// </summary>
internal class PairShape20 : GroupShape2
{
	public PairShape20()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape20(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape20(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape20(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jyv;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
