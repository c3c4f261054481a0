// Stand-in for the chart core's platform-neutral style (C1.Chart): fill, stroke and stroke thickness.
// Only the members the chart parts call.
namespace C1.Chart
{
    /// <summary>A platform-neutral drawing style; colours are packed ARGB integers or brushes.</summary>
    public class _Style
    {
        /// <summary>Gets or sets the fill.</summary>
        public object Fill { get; set; }
        /// <summary>Gets or sets the stroke.</summary>
        public object Stroke { get; set; }
        /// <summary>Gets or sets the stroke thickness in pixels.</summary>
        public double StrokeThickness { get; set; } = 1;
    }
}
