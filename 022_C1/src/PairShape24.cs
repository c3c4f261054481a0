/// <summary>
/// GroupShape2-based shape reporting ShapeKind.jza that carries a start and an end point. The Point
/// overload splits each point into X and Y, and both it and the int overload hand the values on
/// with a null canvas. With no arguments, the points are (0,0) and (-1,-1).
/// </summary>
internal class PairShape24 : GroupShape2
{
	public PairShape24()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape24(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape24(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape24(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// StartPoint holds the start and EndPoint the end. Coordinates are kept without validation.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jza;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
