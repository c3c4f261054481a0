/// <summary>
/// GroupShape2 shape of kind ShapeKind.jzf whose only data are a start and an end point. The Point
/// overload unpacks coordinates, and it and the int overload chain to the canvas constructor with a
/// null canvas. The parameterless form starts at (0,0) and ends at (-1,-1).
/// </summary>
internal class PairShape28 : GroupShape2
{
	public PairShape28()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape28(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape28(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape28(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. No ordering checks are made.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jzf;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
