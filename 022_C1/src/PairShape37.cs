/// <summary>
/// GroupShape2-based shape reporting ShapeKind.iqw whose state is a start and an end point. The
/// shorter constructors forward their coordinates with a null canvas. With no arguments, the points
/// are set to (0,0) and (-1,-1).
/// </summary>
internal class PairShape37 : GroupShape2
{
	public PairShape37()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape37(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape37(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape37(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.iqw;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
