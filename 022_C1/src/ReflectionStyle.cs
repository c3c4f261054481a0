/*
 * Holds reflection settings for one Shape2 (origin, extent, alpha, blur radius and distance); the
 * setters store values as given with no range checks.
 */
using System.Drawing;

internal class ReflectionStyle
{
	private Shape2 _shape;
	private Point _origin;
	private Point _extent;
	private float _alpha;
	private int _blurRadius;
	private int _distance;

	internal ReflectionStyle(Shape2 shape)
	{
		_shape = shape;
	}

	public Point Origin
	{
		get { return _origin; }
		set { _origin = value; }
	}

	public Point Extent
	{
		get { return _extent; }
		set { _extent = value; }
	}

	public float Alpha
	{
		get { return _alpha; }
		set { _alpha = value; }
	}

	public int BlurRadius
	{
		get { return _blurRadius; }
		set { _blurRadius = value; }
	}

	public int Distance
	{
		get { return _distance; }
		set { _distance = value; }
	}

	internal Shape2 Shape
	{
		get { return _shape; }
	}

	internal ReflectionStyle CloneFor(Shape2 shape)
	{
		// The other fields are value types, so apart from the rebound shape the clone changes
		// independently of its source.
		ReflectionStyle clone = (ReflectionStyle)MemberwiseClone();
		clone._shape = shape;
		return clone;
	}
}
