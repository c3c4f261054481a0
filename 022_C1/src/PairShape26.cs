/// <summary>
/// Shape of kind jzc. Overloads without a canvas pass null to the base.
/// </summary>
internal class PairShape26 : GroupShape2
{
	public PairShape26()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape26(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape26(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape26(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. Equal or reversed points are kept unchanged.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jzc;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
