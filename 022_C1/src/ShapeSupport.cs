using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.XPath;

#region ** Shape Support

internal class FreeformShape : Shape
{
	internal FreeformShape(RtfNode2 owner)
		: base(owner, ShapeKind.Freeform)
	{
		this.points = new List<PathPoint>();
	}

	public bool HasCurves
	{
		get
		{
			return this.hasCurves;
		}
	}

	public void AddPoint(double x, double y)
	{
		int lastIndex = this.points.Count - 1;
		if (lastIndex >= 0 && (this.points[lastIndex].X == (float)x && this.points[lastIndex].Y == (float)y))
		{
			return;
		}
		this.points.Add(new PathPoint((float)x, (float)y));
	}

	public void AddCurvePoint(double x, double y)
	{
		int lastIndex = this.points.Count - 1;
		if (lastIndex >= 0 && (this.points[lastIndex].X == (float)x && this.points[lastIndex].Y == (float)y))
		{
			return;
		}
		this.points.Add(new PathPoint((float)x, (float)y, true));
		this.hasCurves = true;
	}

	internal void Commit(bool shouldFill)
	{
		ShapeGroup group = this.Parent as ShapeGroup;
		PathPoint[] points = this.points.ToArray();
		group.AddPoints(this, points, shouldFill);
	}

	internal bool OverlapsArea(System.Drawing.PointF[] shapePoints)
	{
		if (shapePoints.Length <= 2)
		{
			return false;
		}
		double minX = double.MaxValue;
		double minY = double.MaxValue;
		double maxX = double.MinValue;
		double maxY = double.MinValue;
		for (int i = 0; i < shapePoints.Length; i++)
		{
			minX = Math.Min(shapePoints[i].X, minX);
			maxX = Math.Max(shapePoints[i].X, maxX);
			minY = Math.Min(shapePoints[i].Y, minY);
			maxY = Math.Max(shapePoints[i].Y, maxY);
		}
		float tolerance = this.LineWidth / 9525f;
		tolerance = (float)Math.Max(tolerance, 1.0);
		tolerance *= this.hasCurves ? 10 : 1;
		if (minX - tolerance <= this.Left && minY - tolerance <= this.Top && maxX + tolerance >= this.Right && maxY + tolerance >= this.Bottom)
		{
			return true;
		}
		return false;
	}

	private bool hasCurves;

	private List<PathPoint> points;
}

internal class ShapeGroup : ElementBase, IReadable, IElementStore
{
	#region ** ctor

	public ShapeGroup(RtfNode2 owner)
		: base(owner)
	{
		if (owner == null)
		{
			throw new ArgumentNullException("owner");
		}
		this.shapes = new ShapeCollection2(this);
		this.Initialize();
	}

	#endregion

	#region ** object model

	private void Initialize()
	{
		this.proofing = true;
		this.ShapeId = (ShapeGroup.NextShapeId += 1);
	}

	/// <summary>
	/// Gets or sets the ID of the shape (unique per document)
	/// </summary>
	public int ShapeId
	{
		get
		{
			return this.shapeId;
		}
		internal set
		{
			this.shapeId = value;
		}
	}

	/// <summary>
	/// Gets or sets the bookmark name of the shape (null is none provided).
	/// </summary>
	public string Name
	{
		get
		{
			return this.name;
		}
		internal set
		{
			this.name = value;
		}
	}

	/// <summary>
	/// Gets or sets the RectangleF of coordinates associated with the shape
	/// (points are 1/96 inch).
	/// </summary>
	public RectangleF Bounds
	{
		get
		{
			float left = this.Left;
			float top = this.Top;
			float right = this.Right;
			float bottom = this.Bottom;
			float width = right - left;
			float height = bottom - top;
			return new RectangleF(left, top, width, height);
		}
		set
		{
			this.Left = (float)value.Left;
			this.Top = (float)value.Top;
			this.Right = (float)value.Right;
			this.Bottom = (float)value.Bottom;
			this.GroupLeft = (float)value.Left;
			this.GroupTop = (float)value.Top;
			this.GroupRight = (float)value.Right;
			this.GroupBottom = (float)value.Bottom;
		}
	}

	/// <summary>
	/// Gets the collection containing all the child shapes
	/// contained in this group (or merely this shape).
	/// </summary>
	public ShapeCollection2 Shapes
	{
		get
		{
			return this.shapes;
		}
	}

	public Shape AddShape(Shape2 container)
	{
		Shape shape = new Shape(this, container);
		return this.AddShape(shape);
	}

	/// <summary>
	/// Gets or sets the left boundary of the shape (points are 1/96 inch).
	/// </summary>
	public float Left
	{
		get
		{
			return this.left;
		}
		set
		{
			this.left = value;
		}
	}

	/// <summary>
	/// Gets or sets the top boundary of the shape (points are 1/96 inch).
	/// </summary>
	public float Top
	{
		get
		{
			return this.top;
		}
		set
		{
			this.top = value;
		}
	}

	/// <summary>
	/// Gets or sets the right boundary of the shape (points are 1/96 inch).
	/// </summary>
	public float Right
	{
		get
		{
			return this.right;
		}
		set
		{
			this.right = value;
		}
	}

	/// <summary>
	/// Gets or sets the bottom boundary of the shape (points are 1/96 inch).
	/// </summary>
	public float Bottom
	{
		get
		{
			return this.bottom;
		}
		set
		{
			this.bottom = value;
		}
	}

	/// <summary>
	/// Returns the width of the shape (points are 1/96 inch).
	/// </summary>
	public float Width
	{
		get
		{
			return this.right - this.left;
		}
	}

	/// <summary>
	/// Returns the height of the shape (points are 1/96 inch).
	/// </summary>
	public float Height
	{
		get
		{
			return this.bottom - this.top;
		}
	}

	/// <summary>
	/// Gets or sets the left boundary of the shape that wraps all the
	/// contained group shapes (points are 1/96 inch).
	/// </summary>
	public float GroupLeft
	{
		get
		{
			return Math.Min(this.groupLeft, this.Left);
		}
		set
		{
			this.groupLeft = value;
		}
	}

	/// <summary>
	/// Gets or sets the top boundary of the shape that wraps all the
	/// contained group shapes (points are 1/96 inch).
	/// </summary>
	public float GroupTop
	{
		get
		{
			return Math.Min(this.groupTop, this.Top);
		}
		set
		{
			this.groupTop = value;
		}
	}

	/// <summary>
	/// Gets or sets the right boundary of the shape that wraps all the
	/// contained group shapes (points are 1/96 inch).
	/// </summary>
	public float GroupRight
	{
		get
		{
			return Math.Max(this.groupRight, this.Right);
		}
		set
		{
			this.groupRight = value;
		}
	}

	/// <summary>
	/// Gets or sets the bottom boundary of the shape that wraps all the
	/// contained group shapes (points are 1/96 inch).
	/// </summary>
	public float GroupBottom
	{
		get
		{
			return Math.Max(this.groupBottom, this.Bottom);
		}
		set
		{
			this.groupBottom = value;
		}
	}

	/// <summary>
	/// Gets or sets whether the shape is flipped horizontally.
	/// </summary>
	public bool FlipHorizontal
	{
		get
		{
			return this.flipHorizontal;
		}
		set
		{
			this.flipHorizontal = value;
		}
	}

	/// <summary>
	/// Gets or sets whether the shape is flipped vertically.
	/// </summary>
	public bool FlipVertical
	{
		get
		{
			return this.flipVertical;
		}
		set
		{
			this.flipVertical = value;
		}
	}

	internal bool LockAspectRatio
	{
		get
		{
			return this.lockAspectRatio;
		}
		set
		{
			this.lockAspectRatio = value;
		}
	}

	/// <summary>
	/// Gets or sets the X coordinate of the shape (relative to 'posrelh'; in points).
	/// </summary>
	public float PositionH
	{
		get
		{
			return this.positionH;
		}
		set
		{
			this.positionH = value;
		}
	}

	/// <summary>
	/// Gets or sets what the posh property of the shape is relative to.
	/// </summary>
	public RelativeTo PositionRelH
	{
		get
		{
			return this.positionRelH;
		}
		set
		{
			this.positionRelH = value;
		}
	}

	/// <summary>
	/// Gets or sets the Y coordinate of the shape (relative to 'posrelv'; in points).
	/// </summary>
	public float PositionV
	{
		get
		{
			return this.positionV;
		}
		set
		{
			this.positionV = value;
		}
	}

	/// <summary>
	/// Gets or sets what the posv property of the shape is relative to.
	/// </summary>
	public RelativeTo PositionRelV
	{
		get
		{
			return this.positionRelV;
		}
		set
		{
			this.positionRelV = value;
		}
	}

	internal bool AllowOverlap
	{
		get
		{
			return this.allowOverlap;
		}
		set
		{
			this.allowOverlap = value;
		}
	}

	public bool BehindDocument
	{
		get
		{
			return this.behindDocument;
		}
		set
		{
			this.behindDocument = value;
		}
	}

	internal bool PseudoInline
	{
		get
		{
			return this.pseudoInline;
		}
		set
		{
			this.pseudoInline = value;
		}
	}

	internal bool LayoutInCell
	{
		get
		{
			return this.layoutInCell;
		}
		set
		{
			this.layoutInCell = value;
		}
	}

	internal bool LockPosition
	{
		get
		{
			return this.lockPosition;
		}
		set
		{
			this.lockPosition = value;
		}
	}

	internal bool LockRotation
	{
		get
		{
			return this.lockRotation;
		}
		set
		{
			this.lockRotation = value;
		}
	}

	internal LayoutRule WrapType
	{
		get
		{
			return this.wrapType;
		}
		set
		{
			this.wrapType = value;
		}
	}

	internal WrapStyle WrapStyle
	{
		get
		{
			return this.wrapStyle;
		}
		set
		{
			this.wrapStyle = value;
		}
	}

	public System.Drawing.Imaging.Metafile ToMetafile()
	{
		System.Drawing.Imaging.Metafile metafile = null;

		System.Drawing.Rectangle rect = new Rectangle(0, 0, (int)this.Width, (int)this.Height);
		// Create a Metafile object that will create an image based 
		// upon the characteristics of a WINDOWS Device Context.
		using (Bitmap oBMP = new Bitmap(1, 1))
		{
			using (Graphics oG = Graphics.FromImage(oBMP))
			{
				IntPtr hdc = oG.GetHdc();
				metafile = new System.Drawing.Imaging.Metafile(hdc, rect, System.Drawing.Imaging.MetafileFrameUnit.Pixel);
				oG.ReleaseHdc(hdc);
			}
		}

		using (Graphics oG = Graphics.FromImage(metafile))
		{
			try
			{
				foreach (Shape shape in this.shapes)
				{
					ShapeKind shapeType = shape.ShapeType;
					switch (shapeType)
					{
						case ShapeKind.Line:
							{
								using (Pen oPenRect = new Pen(shape.LineColor, shape.LineWidth))
								{
									oG.DrawLine(oPenRect, shape.Left, shape.Top, shape.Right, shape.Bottom);
								}
								break;
							}
						case ShapeKind.Rectangle:
							{
								if (shape.Filled)
								{
									System.Drawing.Color oColorRect = shape.FillColor;
									byte alpha = (byte)(shape.FillOpacity * 255 / 65536);
									oColorRect = System.Drawing.Color.FromArgb(alpha, oColorRect.R, oColorRect.G, oColorRect.B);
									using (System.Drawing.SolidBrush oBrushRect = new System.Drawing.SolidBrush(oColorRect))
									{
										oG.FillRectangle(oBrushRect, shape.Left, shape.Top, shape.Width, shape.Height);
									}
								}
								if (shape.Line)
								{
									using (Pen oPenRect = new Pen(shape.LineColor, shape.LineWidth))
									{
										oG.DrawRectangle(oPenRect, shape.Left, shape.Top, shape.Width, shape.Height);
									}
								}
								break;
							}
						case ShapeKind.Ellipse:
							{
								if (shape.Filled)
								{
									System.Drawing.Color oColorRect = shape.FillColor;
									byte alpha = (byte)(shape.FillOpacity * 255 / 65536);
									oColorRect = System.Drawing.Color.FromArgb(alpha, oColorRect.R, oColorRect.G, oColorRect.B);
									using (System.Drawing.SolidBrush oBrushRect = new System.Drawing.SolidBrush(oColorRect))
									{
										oG.FillEllipse(oBrushRect, shape.Left, shape.Top, shape.Width, shape.Height);
									}
								}

								if (shape.Line)
								{
									using (Pen oPenRect = new Pen(shape.LineColor, shape.LineWidth))
									{
										oG.DrawEllipse(oPenRect, shape.Left, shape.Top, shape.Width, shape.Height);
									}
								}
								break;
							}
						case ShapeKind.RoundRectangle:
							{
								float cornerSize = shape.AdjustValue;
								PointF[] points = new PointF[8];
								points[0] = new PointF(shape.Left + cornerSize, shape.Top);
								points[1] = new PointF(shape.Right - cornerSize, shape.Top);
								points[2] = new PointF(shape.Right, shape.Top + cornerSize);
								points[3] = new PointF(shape.Right, shape.Bottom - cornerSize);
								points[4] = new PointF(shape.Right - cornerSize, shape.Bottom);
								points[5] = new PointF(shape.Left + cornerSize, shape.Bottom);
								points[6] = new PointF(shape.Left, shape.Bottom - cornerSize);
								points[7] = new PointF(shape.Left, shape.Top + cornerSize);
								var path1 = new System.Drawing.Drawing2D.GraphicsPath();
								path1.AddClosedCurve(points);
								if (shape.Filled)
								{
									var oColorRect = shape.FillColor;
									byte alpha = (byte)(shape.FillOpacity * 255 / 65536);
									oColorRect = System.Drawing.Color.FromArgb(alpha, oColorRect.R, oColorRect.G, oColorRect.B);
									using (System.Drawing.SolidBrush oBrushRect = new System.Drawing.SolidBrush(oColorRect))
									{
										oG.FillPath(oBrushRect, path1);
									}
								}

								if (shape.Line)
								{
									using (Pen oPenRect = new Pen(shape.LineColor, shape.LineWidth))
									{
										oG.DrawPath(oPenRect, path1);
									}
								}
								break;
							}
						case ShapeKind.Picture:
							{
								break;
							}
						default:
							break;
					}
				}
			}
			catch (Exception)
			{
				// swallow any exceptions
			}

		}
		return metafile;
	}

	internal Shape AddShape(ShapeKind shapeType)
	{
		Shape shape = new Shape(this, shapeType);
		return this.AddShape(shape);
	}

	internal Shape AddShape(Shape shape)
	{
		if (this.shapes.Length == 0)
		{
			var background = new Shape(this, ShapeKind.Frame);
			background.Left = this.GroupLeft;
			background.Top = this.GroupTop;
			background.Right = this.GroupRight;
			background.Bottom = this.GroupBottom;

			background.LockText = true;
			background.ShadowOk = true;
			background.ThreeDOk = true;
			background.LineOk = true;
			background.FillOk = true;
			background.NoFillHitTest = true;
			background.Line = false;
			background.PreferRelativeResize = false;
			this.shapes.Add(background);
		}

		if (shape.ShapeType == ShapeKind.Picture ||
			shape.ShapeType == ShapeKind.Frame)
		{
			shape.Line = false;
		}

		this.shapes.Add(shape);
		return shape;
	}

	internal Shape AddFreeform(System.Drawing.PointF[] points)
	{
		return GetOrAddFreeform(null, points);
	}

	internal Shape AddPathData(System.Drawing.PointF[] points, byte[] types, bool closed)
	{
		Shape shape = this.GetOrAddFreeform(null, points);

		List<int> odrawPath = new List<int>();
		for (int i = 0; i < points.Length; i++)
		{
			switch (types[i])
			{
				case 7:
					break;
				case 0x20:// path marker
					break;
				case 0:// start point
					{
						odrawPath.Add(16384);
						break;
					}
				case 1:// PathPointLine
					{
						if (i == 0)
						{
							odrawPath.Add(16384);
						}
						odrawPath.Add(44032);
						odrawPath.Add(1);
						break;
					}
				case 3:// PathPointBezier
					{
						if (i == 0)
						{
							odrawPath.Add(16384);
						}
						odrawPath.Add(44288);
						odrawPath.Add(8193);
						i += 2;
						break;
					}
				case 0x80:// close figure
					{
						odrawPath.Add(44032);
						odrawPath.Add(1);
						break;
					}
				case 0x81://PathPointLine + pathPointCloseFigure
					{
						closed = true;
						odrawPath.Add(44032);
						odrawPath.Add(1);
						break;
					}
				case 0x83://PathPointBezier + pathPointCloseFigure
					{
						closed = true;
						odrawPath.Add(44288);
						odrawPath.Add(8193);
						break;

					}
				default:
					break;
			}
		}
		if (closed)
		{
			odrawPath.Add(44032);
			odrawPath.Add(24577);
		}
		odrawPath.Add(32768);
		// the parent shape (shape) contains the bounding rectangles, so use it here
		this.SetPathData(shape, points, odrawPath.ToArray());

		return shape;
	}

	/// <summary>
	/// Finds or adds a freeform shape that bounds the specified points.
	/// </summary>
	/// <param name="shape">
	/// The shape to add, or null to create a new freeform shape.
	/// </param>
	/// <param name="points">
	/// The points of the drawing shape (the shape's bounds are sized to them).
	/// </param>
	/// <returns></returns>
	internal Shape GetOrAddFreeform(
				Shape shape, System.Drawing.PointF[] points)
	{
		float left = -1;
		float top = -1;
		float right = -1;
		float bottom = -1;

		if (shape != null)
		{
			if (!shape.Bounds.IsEmpty)
			{
				left = shape.Left;
				top = shape.Top;
				right = shape.Right;
				bottom = shape.Bottom;
			}
		}

		for (int i = 0; i < points.Length; i++)
		{
			if (points[i].X < left || left == -1)
			{
				left = points[i].X;
			}
			if (points[i].X > right)
			{
				right = points[i].X;
			}
			if (points[i].Y < top || top == -1)
			{
				top = points[i].Y;
			}
			if (points[i].Y > bottom)
			{
				bottom = points[i].Y;
			}
		}

		for (int i = 0; i < this.shapes.Length; i++)
		{
			if (this.shapes[i].ShapeType == ShapeKind.Freeform &&
				this.shapes[i].HasBounds(left, top, right, bottom))
			{
				if (shape != null)
				{
					this.shapes[i].LineWidth = Math.Max(this.shapes[i].LineWidth, shape.LineWidth);
					if (shape.LineColor.A > 0)
						this.shapes[i].LineColor = shape.LineColor;
					if (shape.FillColor.A > 0)
						this.shapes[i].FillColor = shape.FillColor;
					if (shape.FillImage != null)
						this.shapes[i].FillImage = shape.FillImage;
					if (shape.HyperlinkTarget.Length > 0)
						this.shapes[i].HyperlinkTarget = shape.HyperlinkTarget;
				}
				return this.shapes[i];
			}
		}

		if (shape == null)
		{
			shape = this.AddShape(ShapeKind.Freeform);
		}
		else
		{
			this.AddShape(shape);
		}

		shape.Left = left;
		shape.Top = top;
		shape.Right = right;
		shape.Bottom = bottom;

		shape.GeoBottom = bottom - top;
		shape.GeoRight = right - left;

		shape.ShapePath = 0x00000004;

		return shape;
	}

	internal void AddPoints(Shape shape, PathPoint[] pathPoints, bool shouldFill)
	{
		if (pathPoints.Length == 0)
		{
			return;
		}

		int subpaths = 0;
		PointF[] points = new PointF[pathPoints.Length];
		for (var i = 0; i < points.Length; i++)
		{
			if (i > 0 && pathPoints[i].IsCurve)
			{
				subpaths++;
			}
			points[i] = new PointF(pathPoints[i].X, pathPoints[i].Y);
		}

		shape = this.GetOrAddFreeform(shape, points);

		List<int> odrawPath = new List<int>();
		odrawPath.Add(16384);
		for (int i = 1; i < points.Length - 1; )
		{
			if (pathPoints[i].IsCurve)
			{
				odrawPath.Add(44288);
				odrawPath.Add(8193);
				i += 3;
			}
			else
			{
				odrawPath.Add(44032);
				odrawPath.Add(1);
				i += 1;
			}
		}
		odrawPath.Add(44032);
		if (shouldFill)
		{
			odrawPath.Add(24577);
		}
		odrawPath.Add(32768);
		this.SetPathData(shape, points, odrawPath.ToArray());
	}

	private Shape AddPath(PointF[] points, int[] odrawPath)
	{
		Shape shape = this.AddFreeform(points);
		this.SetPathData(shape, points, odrawPath);
		return shape;
	}

	private void SetPathData(Shape shape, PointF[] points, int[] odrawPath)
	{
		int[,] shapePoints = new int[points.Length, 2];
		for (int i = 0; i < points.Length; i++)
		{
			shapePoints[i, 0] = (int)Math.Round((points[i].X - shape.Left) * 20);
			shapePoints[i, 1] = (int)Math.Round((points[i].Y - shape.Top) * 20);
		}
		// the parent shape contains the bounding rectangles
		shape.Vertices = shapePoints;
		shape.SegmentInfo = odrawPath;
	}

	private Shape AddPath(PointF[] points, bool closed, bool curved)
	{
		int cpoints = Math.Abs(curved ? (points.Length - 1) / 3 : points.Length - 1);
		List<int> odrawPath = new List<int>();
		odrawPath.Add(16384);
		for (int i = 0; i < cpoints; i++)
		{
			odrawPath.Add(curved ? 44288 : 44032);
			odrawPath.Add(curved ? 8193 : 1);
		}

		odrawPath.Add(44032);
		if (closed)
		{
			odrawPath.Add(24577);
		}

		odrawPath.Add(32768);

		return this.AddPath(points, odrawPath.ToArray());
	}

	/// <summary>
	/// Adds an open polygon with straight lines, using the specified array of points.
	/// </summary>
	/// <param name="points">An array of PointF structuress that represent the polygon to draw</param>
	/// <returns></returns>
	public Shape AddOpenCurve(System.Drawing.PointF[] points)
	{
		return this.AddPath(points, false, false);
	}

	/// <summary>
	/// Adds a closed polygon with straight lines, using the specified array of points.
	/// </summary>
	/// <param name="points">An array of PointF structuress that represent the polygon to draw</param>
	/// <returns></returns>
	public Shape AddClosedCurve(System.Drawing.PointF[] points)
	{
		return this.AddPath(points, true, false);
	}

	internal Shape AddCurve(System.Drawing.PointF[] points)
	{
		bool closed = points[0].X == points[points.Length - 1].X && points[0].Y == points[points.Length - 1].Y;
		return this.AddPath(points, closed, true);
	}

	internal Shape AddArcPath(RectangleF rect, float startAngle, float sweepAngle, bool clockwise)
	{
		float cx = (rect.Left + rect.Right) / 2;
		float cy = (rect.Top + rect.Bottom) / 2;
		float xr = rect.Width / 2;
		float yr = rect.Height / 2;

		startAngle = (float)((startAngle / 180) * Math.PI);
		sweepAngle = (float)((sweepAngle / 180) * Math.PI);

		float endAngle = startAngle + sweepAngle;

		if (endAngle < startAngle)
		{
			float temp = startAngle;
			startAngle = endAngle;
			endAngle = temp;
		}

		float adjust = clockwise ? 1 : -1;

		List<System.Drawing.PointF> points = new List<PointF>();

		points.Add(new PointF(cx, cy));

		List<int> before = new List<int>();
		before.Add(16384);
		before.Add(44032);
		before.Add(1);
		int vertexCount = 0;
		bool done = false;
		float degree = startAngle;
		while (!done)
		{
			if (degree > endAngle)
			{
				degree = endAngle;
				done = true;
			}
			points.Add(new PointF(cx + (float)(xr * Math.Cos(degree)), cy + (float)(yr * Math.Sin(degree) * adjust)));
			if (vertexCount % 3 == 0)
			{
				before.Add(44288);
				before.Add(8193);
			}
			vertexCount++;
			degree = degree + /*divisionInRadian*/0.10471975511965977461542144610932f;
		}
		before[before.Count - 2] = 44032;
		before[before.Count - 1] = 1;

		points.Add(new PointF(cx, cy));
		before.Add(44032);
		before.Add(24577);

		before.Add(32768);

		PointF[] poinsts = points.ToArray();
		int[] pathOptions = before.ToArray();
		return this.AddPath(poinsts, pathOptions);
	}

	internal Shape AddArc(RectangleF rect, float startAngle, float sweepAngle, bool clockwise)
	{
		float cx = (rect.Left + rect.Right) / 2;
		float cy = (rect.Top + rect.Bottom) / 2;
		float xr = rect.Width / 2;
		float yr = rect.Height / 2;

		startAngle = (float)((startAngle / 180) * Math.PI);
		sweepAngle = (float)((sweepAngle / 180) * Math.PI);

		float endAngle = startAngle + sweepAngle;

		if (endAngle < startAngle)
		{
			float temp = startAngle;
			startAngle = endAngle;
			endAngle = temp;
		}

		float adjust = clockwise ? 1 : -1;

		PointF p1 = new PointF(cx + (float)(xr * Math.Cos(startAngle)), cy + (float)(yr * Math.Sin(startAngle) * adjust));
		PointF p2 = new PointF(cx + (float)(xr * Math.Cos(endAngle)), cy + (float)(yr * Math.Sin(endAngle) * adjust));

		float left = Math.Min(p1.X, p2.X);
		float top = Math.Min(p1.Y, p2.Y);
		float right = Math.Max(p1.X, p2.X);
		float bottom = Math.Max(p1.Y, p2.Y);

		bool flipV = p2.Y < p1.Y;
		bool flipH = p2.X < p1.X;

		for (int i = 0; i < this.shapes.Length; i++)
		{
			Shape simage = this.shapes[i];
			if (simage.ShapeType == ShapeKind.Arc &&
				simage.HasBounds(left, top, right, bottom)
				&& simage.FlipH == flipV &&
				simage.FlipV == flipH)
			{
				return simage;
			}
		}

		Shape shape = this.AddShape(ShapeKind.Arc);
		shape.Bounds = new RectangleF(left, top, right - left, bottom - top);
		shape.FlipH = flipV;
		shape.FlipV = flipH;
		return shape;
	}

	/// <summary>
	/// Draws a line from the specified start point to the specified end point.
	/// </summary>
	/// <param name="x1">X coordinate of the start point of the line</param>
	/// <param name="y1">Y coordinate of the start point of the line</param>
	/// <param name="x2">X coordinate of the end point of the line</param>
	/// <param name="y2">Y coordinate of the end point of the line</param>
	/// <returns></returns>
	internal Shape AddLine(float x1, float y1, float x2, float y2)
	{
		Shape shape;
		RectangleF rect = new RectangleF(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));

		bool flipV = x1 > x2;
		bool flipH = y1 > y2;

		for (int i = 0; i < this.shapes.Length; i++)
		{
			shape = this.shapes[i];
			if (shape.ShapeType == ShapeKind.Line &&
				shape.HasBounds(rect)
				&& shape.FlipH == flipV &&
				shape.FlipV == flipH)
			{
				return shape;
			}
		}

		shape = this.AddShape(ShapeKind.Line);
		shape.FlipH = flipV;
		shape.FlipV = flipH;
		shape.Bounds = rect;
		return shape;
	}

	/// <summary>
	/// Draws a rectangle specified by a coordinate pair, a width, and a height.
	/// </summary>
	/// <param name="rect"></param>
	/// <returns></returns>
	internal Shape AddRectangle(RectangleF rect)
	{
		Shape shape;
		for (int i = 0; i < this.shapes.Length; i++)
		{
			shape = this.shapes[i];
			if (shape.ShapeType == ShapeKind.Rectangle &&
				shape.HasBounds(rect))
			{
				return shape;
			}
		}

		shape = this.AddShape(ShapeKind.Rectangle);
		shape.Bounds = rect;
		return shape;
	}

	/// <summary>
	/// Draws a rounded rectangle specified by a coordinate pair, a width, a height, and an arc.
	/// </summary>
	/// <param name="rect">A System.Drawing.RectangleF structure that specifies the boundaries of the figure to draw.</param>
	/// <param name="roundness">The height of the oval that forms a round edge.</param>
	/// <returns></returns>
	internal Shape AddBevel(RectangleF rect, float roundness)
	{
		Shape shape;
		for (int i = 0; i < this.shapes.Length; i++)
		{
			shape = this.shapes[i];
			if (shape.ShapeType == ShapeKind.RoundRectangle &&
				shape.HasBounds(rect))
			{
				return shape;
			}
		}

		shape = this.AddShape(ShapeKind.RoundRectangle);
		shape.Bounds = rect;
		shape.AdjustValue = (float)roundness;
		return shape;
	}

	/// <summary>
	/// Draws a ellipse specified by a bounding RectangleF struct.
	/// </summary>
	/// <param name="rect"></param>
	/// <returns></returns>
	internal Shape AddEllipse(RectangleF rect)
	{
		Shape shape;
		for (int i = 0; i < this.shapes.Length; i++)
		{
			shape = this.shapes[i];
			if (shape.ShapeType == ShapeKind.Ellipse &&
				shape.HasBounds(rect))
			{
				return shape;
			}
		}

		shape = this.AddShape(ShapeKind.Ellipse);
		shape.Bounds = rect;
		return shape;
	}

	/// <summary>
	/// Draws an image at the specified location and with the specified size.
	/// </summary>
	/// <param name="rect"></param>
	/// <param name="disposeAfterDrawing">true to clear the content of an existing shape at that location</param>
	/// <returns></returns>
	internal Shape AddTextBox(RectangleF rect, bool disposeAfterDrawing = false)
	{
		Shape shape;
		for (int i = 0; i < this.shapes.Length; i++)
		{
			shape = this.shapes[i];
			if (shape.ShapeType == ShapeKind.Picture && shape.HasBounds(rect))
			{
				if (disposeAfterDrawing)
				{
					((TextShape2)shape.ShapeData).Children.Clear();
				}
				return shape;
			}
		}

		shape = this.AddShape(ShapeKind.Picture);
		shape.Bounds = rect;
		return shape;
	}

	internal Shape AddPicture(RectangleF rect)
	{
		Shape shape;
		for (int i = 0; i < this.shapes.Length; i++)
		{
			shape = this.shapes[i];
			if (shape.ShapeType == ShapeKind.Frame &&
				shape.Picture != null && shape.HasBounds(rect))
			{
				return shape;
			}
		}

		shape = this.AddShape(ShapeKind.Frame);
		shape.Bounds = rect;
		return shape;
	}

	private string GetPositionTag(RelativeTo relativeTo, bool isY)
	{
		switch (relativeTo)
		{
			case RelativeTo.Margin:
				return isY ? "shpbymargin" : "shpbxmargin";
			case RelativeTo.Page:
				return isY ? "shpbypage" : "shpbxpage";
			case RelativeTo.Paragraph:
				return isY ? "shpbypara" : "shpbxpara";
			case RelativeTo.Column:
				return isY ? "shpbycolumn" : "shpbxcolumn";
			default:
				return "";
		}
	}

	private bool TryParsePositionTag(string tag, out RelativeTo relativeTo, out bool isY)
	{
		relativeTo = RelativeTo.Paragraph;
		isY = false;

		switch (tag)
		{
			case "shpbymargin":
				relativeTo = RelativeTo.Margin;
				isY = true;
				return true;
			case "shpbxmargin":
				relativeTo = RelativeTo.Margin;
				return true;

			case "shpbypage":
				relativeTo = RelativeTo.Page;
				isY = true;
				return true;
			case "shpbxpage":
				relativeTo = RelativeTo.Page;
				return true;

			case "shpbypara":
				relativeTo = RelativeTo.Paragraph;
				isY = true;
				return true;
			case "shpbxpara":
				relativeTo = RelativeTo.Paragraph;
				return true;

			case "shpbycolumn":
				relativeTo = RelativeTo.Column;
				isY = true;
				return true;
			case "shpbxcolumn":
				relativeTo = RelativeTo.Column;
				return true;
			default:
				return false;
		}
	}

	#endregion

	#region ** RtfElement overrides

	/// <summary> 
	/// Reads an RTF element from the specified RtfReader.
	/// </summary>
	/// <param name="reader">The RtfReader to read the document from.</param>
	internal override void ReadRtf(RtfReader reader)
	{
		int level0 = reader.Depth;

		var spshape = new PropertyBag(this);

		while (reader.Read(false, false))
		{
			switch (reader.Kind)
			{
				case TokenKind.Text:
					break;
				case TokenKind.Element:
					{
						switch (reader.Name)
						{
							// shape instructions
							case "shpinst":
								break;

							case "noproof":
								this.proofing = false;
								break;

							case "sp":
								spshape.ReadRtf(reader);
								break;

							case "shp":
								var sourceShape = new Shape(this);
								sourceShape.ReadRtf(reader);
								if (!sourceShape.IsEmpty)
								{
									this.Shapes.Add(sourceShape);
								}
								break;

							default:
								{
									RelativeTo relativeTo;
									bool isY;
									if (TryParsePositionTag(reader.Name, out relativeTo, out isY))
									{
										if (isY)
											this.PositionRelV = relativeTo;
										else
											this.PositionRelH = relativeTo;
										break;
									}
								}
								DocumentRoot.SkipElement(reader);
								break;
						}
					}
					break;
				case TokenKind.Property:
					{
						var par = (ControlWordWithParameterNode)reader.CurrentNode;
						switch (reader.Name)
						{
							// shape instructions
							case "shpfhdr":
								break;
							case "shplid":
								this.ShapeId = par.Parameter;
								break;
							case "shpleft":
								this.Left = par.Parameter / 20f;
								break;
							case "shptop":
								this.Top = par.Parameter / 20f;
								break;
							case "shpright":
								this.Right = par.Parameter / 20f;
								break;
							case "shpbottom":
								this.Bottom = par.Parameter / 20f;
								break;
							case "shpwr":
								this.WrapStyle = (WrapStyle)par.Parameter;
								break;
							case "shpwrk":
								if (par.Parameter == 1)
									this.WrapStyle = WrapStyle.LeftOnly;
								break;
							case "shpfblwtxt":
								this.BehindDocument = par.Parameter == 1;
								break;

							default:
								DocumentRoot.SkipElement(reader);
								break;
						}
					}
					break;
				case TokenKind.GroupEnd: // end group
					{
						var group = (GroupStartNode)reader.CurrentNode;
						if (level0 > reader.Depth && group.IsClosed)
						{
							GroupProperties = spshape;
							return;
						}
					}
					break;
				case TokenKind.GroupStart://group start
					break;
				case TokenKind.Ignorable:
					// ignore
					break;
				default:
					DocumentRoot.SkipElement(reader);
					break;
			}
		}
	}

	/// <summary>
	/// Writes an RTF element to the specified RtfWriter.
	/// </summary>
	/// <param name="writer">The RtfWriter to write to.</param>
	internal override void WriteRtf(RtfWriter writer)
	{
		writer.BeginDestination();
		writer.WriteControlWord("");

		// shape picture instructions can be safely shared by the picture shapes in a group,
		// so specify them first in the group shape element
		writer.BeginGroup();
		writer.WriteControlWord("shpinst");
		writer.WriteProperty("shpleft", this.Left);
		writer.WriteProperty("shptop", this.Top);
		writer.WriteProperty("shpright", this.Right);
		writer.WriteProperty("shpbottom", this.Bottom);
		writer.WriteProperty("shpfhdr", 0);
		writer.WriteControlWord(GetPositionTag(this.PositionRelH, false));
		writer.WriteControlWord("");
		writer.WriteControlWord(GetPositionTag(this.PositionRelV, true));
		writer.WriteControlWord("shpbyignore");

		writer.WriteProperty("shpwr", this.WrapStyle == WrapStyle.LeftOnly ? (int)WrapStyle.Around : (int)this.WrapStyle);
		writer.WriteProperty("shpwrk", this.WrapStyle == WrapStyle.LeftOnly ? 1 : 0);
		writer.WriteProperty("shpfblwtxt", this.BehindDocument ? 1 : 0);
		writer.WriteControlWord("shplockanchor");
		writer.WriteProperty("shplid", this.ShapeId);
		this.GroupProperties.WriteRtf(writer);

		shapes[0].Left = GroupLeft;
		shapes[0].Top = GroupTop;
		shapes[0].Right = GroupRight;
		shapes[0].Bottom = GroupBottom;

		int id = this.ShapeId;
		for (int i = 0; i < shapes.Length; i++)
		{
			shapes[i].ZOrder = id += 1;
		}

		shapes.WriteRtf(writer);
		writer.EndGroup();
		writer.EndGroup();
	}

	/// <summary>
	/// Not implemented: Reads an RTF element from a System.XML.XmlReader.
	/// </summary>
	/// <param name="xmlReader">The reader to read from.</param>
	/// 
	internal override void ReadXml(System.Xml.XmlReader xmlReader)
	{
	}

	/// <summary>
	/// Not implemented: Writes the RTF to a System.XML.XmlWriter.
	/// </summary>
	/// <param name="xmlWriter">The writer to write to.</param>
	/// 
	internal override void WriteXml(System.Xml.XmlWriter xmlWriter)
	{
	}

	/// <summary>
	/// Not implemented: Reads an RTF element from a TextReader.
	/// </summary>
	/// <param name="textReader">The reader to read from.</param>
	/// 
	internal override void ReadText(System.IO.TextReader textReader)
	{
	}

	/// <summary>
	/// Not implemented: Writes the RTF to a TextWriter.
	/// </summary>
	/// <param name="textWriter">The writer to write to.</param>
	/// 
	internal override void WriteText(System.IO.TextWriter textWriter)
	{
	}

	#endregion

	#region ** overrides

	/// <summary>
	/// Determines if this object instance represents a null or empty element.
	/// </summary>
	public override bool IsEmpty
	{
		get
		{
			return this.shapes == null || this.shapes.Length == 0;
		}
	}

	/// <summary>
	/// Returns a string representation of the RtfShape object.
	/// </summary>
	/// <returns>The RTF control word for this shape.</returns>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(this.Name);
		sb.AppendFormat(",N={0}", this.Shapes.Length);
		if (this.HasMergeFormat)
		{
			sb.Append(" SHAPE \\\\* MERGEFORMAT");
		}
		return sb.ToString();
	}
	#endregion

	#region ** overrides

	/// <summary>
	/// Resets this document shape and clears all the contained shapes.
	/// </summary>
	internal override void Reset()
	{
		base.Reset();
		this.shapes.Clear();
	}

	/// <summary>
	/// Walks the contained shapes and lets each one register its colors with the document.
	/// </summary>
	/// <param name="doc">The document settings that collect the colors.</param>
	internal override void RegisterColors(DocumentSettings doc)
	{
		foreach (Shape shape in this.shapes)
		{
			shape.RegisterColors(doc);
		}
	}
	#endregion

	#region ** required overrides

	/// <summary>
	/// Gets or sets the group properties of this document shape.
	/// </summary>
	private PropertyBag GroupProperties
	{
		get
		{
			var ht = new PropertyBag(this);
			ht["groupLeft"] = this.GroupLeft;
			ht["groupTop"] = this.GroupTop;
			ht["groupRight"] = this.GroupRight;
			ht["groupBottom"] = this.GroupBottom;
			ht["fFlipH"] = this.FlipHorizontal;
			ht["fFlipV"] = this.FlipVertical;
			ht["fLockRotation"] = this.LockRotation;
			ht["fLockAspectRatio"] = this.LockAspectRatio;
			ht["fLockPosition"] = this.LockPosition;

			ht["posh"] = this.PositionH;
			ht["posrelh"] = this.PositionRelH;
			ht["posv"] = this.PositionV;
			ht["posrelv"] = this.PositionRelV;

			ht["fLayoutInCell"] = this.LayoutInCell;
			ht["fAllowOverlap"] = this.AllowOverlap;
			ht["fBehindDocument"] = this.BehindDocument;
			ht["dgmt"] = 0;
			ht["fPseudoInline"] = this.PseudoInline;
			return ht;
		}
		set
		{
			if (value != null && !value.IsEmpty)
			{
				if (value.ContainsKey("groupLeft"))
					this.GroupLeft = Convert.ToInt32(value["groupLeft"]) / 20f;
				if (value.ContainsKey("groupTop"))
					this.GroupTop = Convert.ToInt32(value["groupTop"]) / 20f;
				if (value.ContainsKey("groupRight"))
					this.GroupRight = Convert.ToInt32(value["groupRight"]) / 20f;
				if (value.ContainsKey("groupBottom"))
					this.GroupBottom = Convert.ToInt32(value["groupBottom"]) / 20f;

				if (value.ContainsKey("fFlipH"))
					this.FlipHorizontal = (bool)value["fFlipH"];
				if (value.ContainsKey("fFlipV"))
					this.FlipVertical = (bool)value["fFlipV"];
				if (value.ContainsKey("fLockRotation"))
					this.LockRotation = (bool)value["fLockRotation"];
				if (value.ContainsKey("fLockAspectRatio"))
					this.LockAspectRatio = (bool)value["fLockAspectRatio"];
				if (value.ContainsKey("fLockPosition"))
					this.LockPosition = (bool)value["fLockPosition"];

				if (value.ContainsKey("posh"))
					this.PositionH = Convert.ToInt32(value["posh"]) / 20f;
				if (value.ContainsKey("posrelh"))
					this.PositionRelH = (RelativeTo)value["posrelh"];
				if (value.ContainsKey("posv"))
					this.PositionV = Convert.ToInt32(value["posv"]) / 20f;
				if (value.ContainsKey("posrelv"))
					this.PositionRelV = (RelativeTo)value["posrelv"];

				if (value.ContainsKey("fLayoutInCell"))
					this.LayoutInCell = (bool)value["fLayoutInCell"];
				if (value.ContainsKey("fAllowOverlap"))
					this.AllowOverlap = (bool)value["fAllowOverlap"];
				if (value.ContainsKey("fBehindDocument"))
					this.BehindDocument = (bool)value["fBehindDocument"];
				if (value.ContainsKey("fPseudoInline"))
					this.PseudoInline = (bool)value["fPseudoInline"];

				if (value.ContainsKey("fLayoutInCell"))
					this.LayoutInCell = (bool)value["fLayoutInCell"];
			}
		}
	}

	#endregion

	#region ** fields

	private bool proofing;

	// the shapes contained in this group
	private ShapeCollection2 shapes;

	/// <summary>Whether the field code written for the group keeps its format (\\* MERGEFORMAT).</summary>
	internal bool HasMergeFormat { get; set; }

	// the RTF object id for this shape group
	private int shapeId;

	private string name;

	private float left;
	private float top;
	private float right;
	private float bottom;

	private float groupLeft;
	private float groupTop;
	private float groupRight;
	private float groupBottom;

	private bool flipHorizontal = false;
	private bool flipVertical = false;

	private float positionH;
	private float positionV;

	private bool lockAspectRatio = true;
	private RelativeTo positionRelH = RelativeTo.Paragraph;
	private RelativeTo positionRelV = RelativeTo.Paragraph;

	private bool allowOverlap = false;
	private bool behindDocument = false;
	private bool pseudoInline = true;
	private bool layoutInCell = true;
	private bool lockPosition = true;
	private bool lockRotation = true;
	private LayoutRule wrapType = LayoutRule.Auto;
	private WrapStyle wrapStyle = WrapStyle.Around;

	internal static int NextShapeId = 1024;

	#endregion
}
#endregion
