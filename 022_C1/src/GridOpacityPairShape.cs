/// <summary>
/// Shape on a GroupShape2 base that keeps a start and end point, an opacity and a two-dimensional
/// int grid. The shorter constructors forward to the canvas constructor with a null canvas, and the
/// empty one uses (0,0) and (-1,-1). Opacity starts at 0.5, and its setter clamps to 0..1, so 1.7
/// stores 1 and -0.2 stores 0. Grid starts null and stores whatever array reference it is given.
/// </summary>
internal class GridOpacityPairShape : GroupShape2
{
	private float opacity;

	private int[,] grid;

	public GridOpacityPairShape()
		: this(null, 0, 0, -1, -1)
	{
	}

	public GridOpacityPairShape(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public GridOpacityPairShape(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public GridOpacityPairShape(Canvas2 canvas, int startX, int startY, int endX, int endY)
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

	public int[,] Grid
	{
		get
		{
			return grid;
		}
		set
		{
			grid = value;
		}
	}

	internal override ShapeKind Kind => ShapeKind.jze;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
