/// <summary>
/// Shape of kind cij in category fp.
/// </summary>
internal class PairShape13 : GroupShape2
{
	public PairShape13()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape13(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape13(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape13(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. Reversed or equal points are stored without change.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.cij;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
