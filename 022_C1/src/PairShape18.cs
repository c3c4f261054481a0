/// <summary>
/// GroupShape2-based shape for ShapeKind.jyt that records a start and an end point. The Point
/// overload unpacks X and Y, and both it and the int overload chain to the canvas constructor with
/// null. The parameterless constructor gives (0,0) and (-1,-1).
/// </summary>
internal class PairShape18 : GroupShape2
{
	public PairShape18()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape18(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape18(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape18(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. Equal points are accepted.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jyt;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
