/// <summary>
/// Shape of kind ShapeKind.kan on GroupShape2 that records a start and an end point. The Point
/// overload breaks each point into X and Y, and both it and the int overload forward with a null
/// canvas. The parameterless constructor gives (0,0) and (-1,-1).
/// </summary>
internal class PairShape31 : GroupShape2
{
	public PairShape31()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape31(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape31(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape31(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// StartPoint receives the start and EndPoint the end. Equal points are accepted.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kan;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
