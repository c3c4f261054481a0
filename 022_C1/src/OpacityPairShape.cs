/// <summary>
/// Shape on a GroupShape2 base that keeps a start point, an end point and an opacity. The shorter
/// constructors forward with a null canvas, and the empty one gives (0,0) and (-1,-1). Opacity
/// starts at 0.5, and its setter clamps to 0..1, so 2 stores 1 and -1 stores 0.
/// </summary>
internal class OpacityPairShape : GroupShape2
{
	private float opacity;

	public OpacityPairShape()
		: this(null, 0, 0, -1, -1)
	{
	}

	public OpacityPairShape(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public OpacityPairShape(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public OpacityPairShape(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
		opacity = 0.5f;
	}

	public float Opacity
	{
		get
		{
			return opacity;
		}
		set
		{
			opacity = System.Math.Max(0f, System.Math.Min(1f, value));
		}
	}

	internal override ShapeKind Kind => ShapeKind.jyw;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
