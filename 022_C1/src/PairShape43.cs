/// <summary>
/// Shape deriving from GroupShape2 that reports ShapeKind.kbp and holds two points. The Point and
/// int constructors hand off to the canvas constructor with a null canvas. The parameterless form
/// places the points at (0,0) and (-1,-1).
/// </summary>
internal class PairShape43 : GroupShape2
{
	public PairShape43()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape43(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape43(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape43(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kbp;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
