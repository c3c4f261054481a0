/// <summary>
/// GroupShape2-based shape for ShapeKind.kbq whose only data are a start and an end point. The
/// canvas-free overloads forward to the full constructor with null. The empty constructor gives a
/// start of (0,0) and an end of (-1,-1).
/// </summary>
internal class PairShape44 : GroupShape2
{
	public PairShape44()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape44(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape44(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape44(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kbq;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
