/// <summary>
/// Shape of kind kbf in category fp.
/// </summary>
internal class PairShape42 : GroupShape2
{
	public PairShape42()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape42(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape42(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape42(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// StartPoint receives the start and EndPoint the end. No ordering or range checks are made.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kbf;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
