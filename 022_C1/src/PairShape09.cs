/// <summary>
/// Shape on GroupShape2 reporting ShapeKind.kdn whose only state is its two points. Point arguments
/// are unpacked into coordinates and forwarded with a null canvas. The empty constructor starts at
/// (0,0) and ends at (-1,-1).
/// </summary>
internal class PairShape09 : GroupShape2
{
	public PairShape09()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape09(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape09(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape09(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdn;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
