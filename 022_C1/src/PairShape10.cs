/// <summary>
/// Shape of kind kdo in category fp.
/// </summary>
internal class PairShape10 : GroupShape2
{
	public PairShape10()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape10(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape10(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape10(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. No swap is made when the end precedes the start.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdo;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
