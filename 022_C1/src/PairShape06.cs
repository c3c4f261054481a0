/// <summary>
/// Shape deriving from GroupShape2 that stores a start and an end point and reports ShapeKind.kdk.
/// Calls without a canvas reach the four-int canvas constructor with null. The parameterless form
/// places the start at (0,0) and the end at (-1,-1).
/// </summary>
internal class PairShape06 : GroupShape2
{
	public PairShape06()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape06(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape06(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape06(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdk;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
