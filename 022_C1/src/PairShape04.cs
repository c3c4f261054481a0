/// <summary>
/// Two-point shape on GroupShape2 whose kind is ShapeKind.kdi. The Point overload splits each point
/// into X and Y. It and the int overload then hand off to the canvas constructor with a null
/// canvas. The default start is (0,0) and the default end is (-1,-1).
/// </summary>
internal class PairShape04 : GroupShape2
{
	public PairShape04()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape04(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape04(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape04(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdi;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
