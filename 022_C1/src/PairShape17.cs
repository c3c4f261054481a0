/// <summary>
/// Shape of kind ShapeKind.jys built on GroupShape2 that keeps two points. The three shorter
/// constructors funnel into the canvas constructor with a null canvas. The empty constructor yields
/// a start of (0,0) and an end of (-1,-1).
/// </summary>
internal class PairShape17 : GroupShape2
{
	public PairShape17()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape17(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape17(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape17(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jys;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
