using System;
using System.Drawing;
using System.Globalization;

namespace C1.Schedule
{
	/// <summary>
	/// A solid brush as the schedule stores it: a color that a UI library turns into its own brush.
	/// </summary>
	[Serializable]
	public class C1Brush
	{
		private Color _color;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Brush"/> class.
		/// </summary>
		public C1Brush()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Brush"/> class with the given color.
		/// </summary>
		public C1Brush(Color color)
		{
			_color = color;
		}

		/// <summary>
		/// Gets or sets the color of the brush.
		/// </summary>
		public Color Color
		{
			get { return _color; }
			set { _color = value; }
		}

		/// <summary>
		/// Returns the color as eight hexadecimal digits, alpha first.
		/// </summary>
		public override string ToString()
		{
			return _color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Creates a brush of the registered type from the text <see cref="ToString"/> writes.
		/// </summary>
		public static C1Brush Parse(string value)
		{
			C1Brush brush = (C1Brush)Activator.CreateInstance(C1BrushFactory.C1BrushType);
			brush.Color = Color.FromArgb(int.Parse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
			return brush;
		}

		/// <summary>
		/// Brushes of the same color are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			C1Brush other = obj as C1Brush;
			return other != null && other._color.ToArgb() == _color.ToArgb();
		}

		/// <summary>
		/// Returns the hash code of the color.
		/// </summary>
		public override int GetHashCode()
		{
			return _color.ToArgb();
		}
	}

	/// <summary>
	/// Holds the brush type a UI library registers, so stored brushes are read back as that type.
	/// </summary>
	public static class C1BrushFactory
	{
		private static Type _brushType = typeof(C1Brush);

		/// <summary>
		/// Gets the registered brush type.
		/// </summary>
		public static Type C1BrushType
		{
			get { return _brushType; }
		}

		/// <summary>
		/// Registers the brush type to create.
		/// </summary>
		public static void Register<T>() where T : C1Brush, new()
		{
			_brushType = typeof(T);
		}
	}
}
