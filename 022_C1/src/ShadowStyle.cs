/*
 * Holds a shape's shadow settings; Shape2.HasShadow creates an instance and Shape2.Clone copies it
 * through CloneFor. A nested ShadowStyle for the inner shadow is made on demand, and only while
 * ShadowType is Inner.
 */
using System;
using System.Drawing;

internal class ShadowStyle
{
	private Shape2 _shape;
	private ShadowType _shadowType;
	private float _transparency;
	private Point _offset;
	private Size _size;
	private Color _color;
	private int _blur;
	private ShadowStyle _innerShadow;

	internal ShadowStyle(Shape2 shape)
	{
		_color = Color.FromArgb(0, 255, 255, 255);
		_transparency = 0.5f;
		_shape = shape;
	}

	public ShadowType ShadowType
	{
		get { return _shadowType; }
		set { _shadowType = value; }
	}

	public float Transparency
	{
		get { return _transparency; }
		set
		{
			// Out-of-range values are clamped, so 1.4 becomes 1 and -0.2 becomes 0; values in
			// range pass unchanged.
			if (value < 0f || value > 1f)
			{
				value = Math.Max(0f, Math.Min(value, 1f));
			}
			_transparency = value;
		}
	}

	public Point Offset
	{
		get { return _offset; }
		set { _offset = value; }
	}

	public Size Size
	{
		get { return _size; }
		set { _size = value; }
	}

	public Color Color
	{
		get { return _color; }
		set { _color = value; }
	}

	public int Blur
	{
		get { return _blur; }
		set { _blur = value; }
	}

	public ShadowStyle InnerShadow
	{
		get
		{
			// Returns null for any other type, even if an inner shadow was created earlier;
			// switching back to Inner returns that same object again.
			if (_shadowType != ShadowType.Inner)
			{
				return null;
			}
			if (_innerShadow == null)
			{
				_innerShadow = new ShadowStyle(Shape);
			}
			return _innerShadow;
		}
	}

	internal Shape2 Shape
	{
		get { return _shape; }
	}

	internal ShadowStyle CloneFor(Shape2 shape)
	{
		ShadowStyle clone = (ShadowStyle)MemberwiseClone();
		clone._shape = shape;
		return clone;
	}

	internal void ApplyEffect(RtfReader reader)
	{
	}

	internal void ApplyStyle(RtfWriter writer)
	{
	}
}
