/// <summary>
/// Shape of kind kap. Overloads without a canvas pass null to the base.
/// </summary>
internal class PairShape33 : GroupShape2
{
	public PairShape33()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape33(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape33(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape33(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. Reversed points are stored as given.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kap;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
