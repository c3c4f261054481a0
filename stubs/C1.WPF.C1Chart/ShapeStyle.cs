// Stand-in for the chart core's shape style (fill, stroke and thickness of a series) and the palette that hands styles out.
using System;
using System.Globalization;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Fill, stroke and stroke thickness of a plot element. Its text form is "fill;stroke;thickness".
    /// </summary>
    [System.ComponentModel.TypeConverter("ShapeStyleTypeConverter, 037_C1Chart")]
    [System.Windows.Markup.ValueSerializer("ShapeStyleValueSerializer, 037_C1Chart")]
    public class ShapeStyle
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1;

        /// <summary>
        /// Only solid colours (or no brush) have a text form.
        /// </summary>
        public bool CanBeConvertedToString()
        {
            return (Fill == null || Fill is SolidColorBrush) && (Stroke == null || Stroke is SolidColorBrush);
        }

        public string ToStyleString()
        {
            return BrushText(Fill) + ";" + BrushText(Stroke) + ";" + StrokeThickness.ToString(CultureInfo.InvariantCulture);
        }

        public static ShapeStyle FromString(string value)
        {
            string[] parts = value.Split(';');
            var style = new ShapeStyle();
            var converter = new BrushConverter();
            if (parts.Length > 0 && parts[0].Trim().Length > 0)
                style.Fill = (Brush)converter.ConvertFromInvariantString(parts[0].Trim());
            if (parts.Length > 1 && parts[1].Trim().Length > 0)
                style.Stroke = (Brush)converter.ConvertFromInvariantString(parts[1].Trim());
            if (parts.Length > 2 && parts[2].Trim().Length > 0)
                style.StrokeThickness = double.Parse(parts[2], CultureInfo.InvariantCulture);
            return style;
        }

        static string BrushText(Brush brush)
        {
            var solid = brush as SolidColorBrush;
            return solid == null ? "" : solid.Color.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// How the palette colours are given out: one per series or one per point.
    /// </summary>
    public enum ColorScheme
    {
        Series,
        Point
    }

    /// <summary>
    /// Hands out the palette's styles in turn.
    /// </summary>
    internal class Plotter
    {
        static readonly Color[] Palette =
        {
            Colors.SteelBlue, Colors.DarkOrange, Colors.ForestGreen, Colors.Firebrick,
            Colors.MediumPurple, Colors.SaddleBrown, Colors.HotPink, Colors.Gray
        };

        int _current = -1;

        /// <summary>
        /// The next style of the palette.
        /// </summary>
        internal ShapeStyle GetCurrentStyle()
        {
            _current++;
            return GetCurrentStyle(_current);
        }

        /// <summary>
        /// The style of the palette at <paramref name="index"/>, repeating after the last colour.
        /// </summary>
        internal ShapeStyle GetCurrentStyle(int index)
        {
            Color c = Palette[index % Palette.Length];
            return new ShapeStyle { Fill = new SolidColorBrush(c), Stroke = new SolidColorBrush(c) };
        }

        /// <summary>
        /// The style last given out; <paramref name="next"/> moves on to the next one first.
        /// </summary>
        internal ShapeStyle GetCurrentStyle(bool next)
        {
            if (next || _current < 0)
                _current++;
            return GetCurrentStyle(_current);
        }
    }
}
