/// <summary>
/// GroupShape2-derived shape of kind ShapeKind.kfd that holds a start and an end point. The
/// overloads without a canvas delegate to the canvas constructor with null. The parameterless
/// default puts the start at (0,0) and the end at (-1,-1).
/// </summary>
internal class PairShape11 : GroupShape2
{
	public PairShape11()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape11(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape11(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape11(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kfd;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
