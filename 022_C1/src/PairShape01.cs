/// <summary>
/// Shape built on GroupShape2 that holds only a start and an end point and reports ShapeKind.kdf.
/// The Point and int constructors forward to the canvas constructor with a null canvas. The empty
/// constructor yields a start of (0,0) and an end of (-1,-1).
/// </summary>
internal class PairShape01 : GroupShape2
{
	public PairShape01()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape01(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape01(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape01(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdf;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
