/// <summary>
/// Shape on a PlainShape base, not GroupShape2, that stores a start and an end point and reports
/// ShapeKind.exy. The shorter constructors chain to the canvas constructor with a null canvas. The
/// empty constructor yields a start of (0,0) and an end of (-1,-1).
/// </summary>
internal class StyledPairShape01 : PlainShape
{
	public StyledPairShape01()
		: this(null, 0, 0, -1, -1)
	{
	}

	public StyledPairShape01(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public StyledPairShape01(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public StyledPairShape01(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.exy;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
