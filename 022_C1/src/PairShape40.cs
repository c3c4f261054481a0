/// <summary>
/// Two-point shape built on GroupShape2 whose kind is ShapeKind.kbd. The overloads that take no
/// canvas delegate to the canvas constructor with null. A default instance starts at (0,0) and ends
/// at (-1,-1).
/// </summary>
internal class PairShape40 : GroupShape2
{
	public PairShape40()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape40(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape40(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape40(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kbd;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
