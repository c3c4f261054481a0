/// <summary>
/// GroupShape2 subclass for ShapeKind.kaq that stores just a start and an end point. The Point and
/// int overloads pass their values, with a null canvas, to the full constructor. A default instance
/// runs from (0,0) to (-1,-1).
/// </summary>
internal class PairShape34 : GroupShape2
{
	public PairShape34()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape34(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape34(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape34(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kaq;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
