/// <summary>
/// GroupShape2 shape reporting ShapeKind.jyq that carries only a start and an end point. The
/// constructors chain downward to the canvas form, which receives null when no canvas is given.
/// With no arguments, the points are (0,0) and (-1,-1).
/// </summary>
internal class PairShape15 : GroupShape2
{
	public PairShape15()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape15(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape15(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape15(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jyq;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
