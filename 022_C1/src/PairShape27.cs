/// <summary>
/// Shape deriving from GroupShape2 that reports ShapeKind.jzd and stores a start and an end point.
/// Calls made without a canvas reach the canvas constructor with null. The empty constructor yields
/// (0,0) for the start and (-1,-1) for the end.
/// </summary>
internal class PairShape27 : GroupShape2
{
	public PairShape27()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape27(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape27(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape27(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jzd;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
