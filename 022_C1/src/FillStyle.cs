/*
 * Holds the fill settings of one Shape2: color, opacity, pattern, tiling and an optional picture
 * with its name; CloneFor copies every field and rebinds the clone to another shape.
 */
using System;
using System.Drawing;
using C1.WPF.Word.Canvas;

internal class FillStyle
{
	private Shape2 _shape;
	private string _pictureName;
	private Image _picture;
	private Color _color;
	private int _opacity;
	private FillType _pattern;
	private bool _isTiled;

	internal FillStyle(Shape2 shape)
	{
		// The default color has alpha 0, which GroupShape2.HasFill treats as no fill unless a
		// picture is set.
		_color = Color.FromArgb(0, 255, 255, 255);
		_opacity = 65536;
		_shape = shape;
	}

	public string PictureName
	{
		get
		{
			if (_pictureName == null)
			{
				return string.Empty;
			}
			return _pictureName;
		}
		set { _pictureName = value; }
	}

	public Image Picture
	{
		get { return _picture; }
		set { _picture = value; }
	}

	public FillType Pattern
	{
		get { return _pattern; }
		set { _pattern = value; }
	}

	public Color Color
	{
		get { return _color; }
		set { _color = value; }
	}

	public int Opacity
	{
		get { return _opacity; }
		// Clamped to 0..65536; for example 70000 stores 65536 and -5 stores 0.
		set { _opacity = Math.Max(0, Math.Min(value, 65536)); }
	}

	public bool IsTiled
	{
		get { return _isTiled; }
		set { _isTiled = value; }
	}

	internal Shape2 Shape
	{
		get { return _shape; }
	}

	internal FillStyle CloneFor(Shape2 shape)
	{
		// MemberwiseClone copies the Picture reference, so the clone and its source share one
		// Image object.
		FillStyle clone = (FillStyle)MemberwiseClone();
		clone._shape = shape;
		return clone;
	}
}
