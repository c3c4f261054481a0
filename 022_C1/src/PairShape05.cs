/// <summary>
/// Shape of kind kdj in category fp.
/// </summary>
internal class PairShape05 : GroupShape2
{
	public PairShape05()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape05(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape05(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape05(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. Equal or reversed points are accepted unchanged.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdj;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
