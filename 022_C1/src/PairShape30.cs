/// <summary>
/// GroupShape2-derived shape reporting ShapeKind.jzh and keeping a start and an end point. Each
/// shorter overload feeds the canvas constructor with a null canvas. The default instance has a
/// start of (0,0) and an end of (-1,-1).
/// </summary>
internal class PairShape30 : GroupShape2
{
	public PairShape30()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape30(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape30(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape30(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jzh;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
