/*
 * Abstract base for every shape. It stores two corner points from which all bounds are derived,
 * plus line, text, anchor, flag and lock settings, and optional shadow and reflection styles that
 * exist only while HasShadow or HasReflection is on. Setting either corner also widens the owner's
 * parent group when there is one. Clone copies all fields shallowly and then gives the clone its
 * own shadow and reflection copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal abstract class Shape2
{
	private Canvas2 _owner;
	/// <summary>
	/// Starts at -1; ShapeCollection3 indexes shapes by this id, so two shapes still at -1 can't
	/// both be added to one collection.
	/// </summary>
	private int _shapeId;
	private Point _startPoint;
	private Point _endPoint;
	private float _rotation;
	private int _lineWidth;
	private Color _lineColor;
	private string _text;
	private AnchorMode _anchor;
	private LayoutRule _stroke;
	private ShapeFlags2 _flags;
	private FrameKind _frameType;
	private ArrowKind _arrowType;
	private ReflectionStyle _reflection;
	private ShadowStyle _shadow;
	private bool _isLocked;
	private object _tag;

	internal abstract ShapeKind Kind
	{
		get;
	}

	internal abstract ShapeCategory Category
	{
		get;
	}

	internal Shape2()
	{
		// Line color defaults to opaque black and the id to -1 until ShapeId is set.
		_lineColor = Color.FromArgb(255, 0, 0, 0);
		_shapeId = -1;
	}

	internal Shape2(Canvas2 owner) : this()
	{
		_owner = owner;
	}

	public int ShapeId
	{
		get { return _shapeId; }
		internal set { _shapeId = value; }
	}

	public Canvas2 Owner
	{
		get { return _owner; }
		internal set { _owner = value; }
	}

	public Point StartPoint
	{
		get { return _startPoint; }
		set
		{
			// Only when the owner is a Shape inside a group are the group's Left and Top lowered
			// to cover the point scaled by 1/20; X 400 gives 20, so a group Left of 30 becomes 20
			// and one of 10 stays 10.
			Shape ownerShape = _owner as Shape;
			if (ownerShape != null && ownerShape.ParentGroup != null)
			{
				ShapeGroup group = ownerShape.ParentGroup;
				group.Left = (float)Math.Min(group.Left, value.X / 20f);
				group.Top = (float)Math.Min(group.Top, value.Y / 20f);
			}
			_startPoint = value;
		}
	}

	public Point EndPoint
	{
		get { return _endPoint; }
		set
		{
			// Mirror of StartPoint, where Right and Bottom only grow; an end of (2000,1000) raises
			// a group Right below 100 to 100 and a Bottom below 50 to 50.
			Shape ownerShape = _owner as Shape;
			if (ownerShape != null && ownerShape.ParentGroup != null)
			{
				ShapeGroup group = ownerShape.ParentGroup;
				group.Bottom = (float)Math.Max(group.Bottom, value.Y / 20f);
				group.Right = (float)Math.Max(group.Right, value.X / 20f);
			}
			_endPoint = value;
		}
	}

	public Rectangle Bounds
	{
		get { return new Rectangle(Left, Top, Width, Height); }
		set
		{
			// Skipped when the bounds are unchanged, so the group-widening setters don't fire;
			// otherwise the start point becomes the top-left and the end point the bottom-right,
			// which normalizes any reversed corners.
			if (value != Bounds)
			{
				StartPoint = new Point(value.Left, value.Top);
				EndPoint = new Point(value.Right, value.Bottom);
			}
		}
	}

	public int Left
	{
		// Left, Right, Top and Bottom take the min or max of the corners, so points may be stored
		// in either order; start (50,10) with end (20,40) gives Left 20, Right 50, Top 10 and
		// Bottom 40.
		get { return Math.Min(_startPoint.X, _endPoint.X); }
	}

	public int Right
	{
		get { return Math.Max(_startPoint.X, _endPoint.X); }
	}

	public int Top
	{
		get { return Math.Min(_startPoint.Y, _endPoint.Y); }
	}

	public int Bottom
	{
		get { return Math.Max(_startPoint.Y, _endPoint.Y); }
	}

	public int Width
	{
		// Width and Height are absolute differences, so the corners above give 30 by 30.
		get { return Math.Abs(_startPoint.X - _endPoint.X); }
	}

	public int Height
	{
		get { return Math.Abs(_startPoint.Y - _endPoint.Y); }
	}

	public float Rotation
	{
		get { return _rotation; }
		set { _rotation = value; }
	}

	public LayoutRule Stroke
	{
		get { return _stroke; }
		set { _stroke = value; }
	}

	public bool HasShadow
	{
		get { return _shadow != null; }
		set
		{
			// Turning the shadow on while it is already on keeps the existing ShadowStyle; turning
			// it off discards the style and its settings.
			if (value != HasShadow)
			{
				_shadow = value ? new ShadowStyle(this) : null;
			}
		}
	}

	public bool IsLocked
	{
		get { return _isLocked; }
		set { _isLocked = value; }
	}

	public ShadowStyle Shadow
	{
		get { return _shadow; }
		internal set { _shadow = value; }
	}

	public bool HasReflection
	{
		get { return _reflection != null; }
		set
		{
			// Same toggle rule as HasShadow, applied to the reflection style.
			if (value != HasReflection)
			{
				_reflection = value ? new ReflectionStyle(this) : null;
			}
		}
	}

	public ReflectionStyle Reflection
	{
		get { return _reflection; }
		internal set { _reflection = value; }
	}

	public int LineWidth
	{
		get { return _lineWidth; }
		set { _lineWidth = value; }
	}

	public Color LineColor
	{
		get { return _lineColor; }
		set { _lineColor = value; }
	}

	public FrameKind FrameType
	{
		get { return _frameType; }
		set { _frameType = value; }
	}

	public ArrowKind ArrowType
	{
		get { return _arrowType; }
		set { _arrowType = value; }
	}

	public string Text
	{
		get
		{
			// Never returns null: a stored null reads back as an empty string.
			if (_text == null)
			{
				return string.Empty;
			}
			return _text;
		}
		set { _text = value; }
	}

	public AnchorMode Anchor
	{
		get { return _anchor; }
		set { _anchor = value; }
	}

	internal object Tag
	{
		get { return _tag; }
		set { _tag = value; }
	}

	internal ShapeFlags2 Flags
	{
		get { return _flags; }
		set { _flags = value; }
	}

	internal virtual Dictionary<string, object> SerializedProperties
	{
		get
		{
			// Only non-default values are emitted, and lineWidth is left out only when it equals
			// 9525; a new shape has LineWidth 0, so it is emitted.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			if (!ColorHelper.IsDefault(LineColor))
			{
				properties["lineColor"] = LineColor;
			}
			if (LineWidth != 9525)
			{
				properties["lineWidth"] = LineWidth;
			}
			return properties;
		}
		set
		{
		}
	}

	public Shape2 Clone()
	{
		// MemberwiseClone shares owner, tag and text with the source, and the two styles are then
		// replaced so edits to the clone's shadow or reflection don't reach the source. ShapeId is
		// copied too, so the clone can't be added to a ShapeCollection3 that already holds the
		// source.
		Shape2 clone = (Shape2)MemberwiseClone();
		if (HasReflection)
		{
			clone._reflection = _reflection.CloneFor(clone);
		}
		if (HasShadow)
		{
			clone._shadow = _shadow.CloneFor(clone);
		}
		return clone;
	}
}
