/// <summary>
/// Shape of kind jyr. All overloads end in the canvas constructor.
/// </summary>
internal class PairShape16 : GroupShape2
{
	public PairShape16()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape16(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape16(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape16(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// StartPoint receives the start and EndPoint the end. No bounds or ordering checks are made.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jyr;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
