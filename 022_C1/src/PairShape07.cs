/// <summary>
/// GroupShape2 subclass for ShapeKind.kdl that stores only a start and an end point. All
/// constructor paths end in the canvas constructor, and the canvas is null unless one is passed. No
/// arguments give the points (0,0) and (-1,-1).
/// </summary>
internal class PairShape07 : GroupShape2
{
	public PairShape07()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape07(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape07(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape07(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdl;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
