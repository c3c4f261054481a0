internal partial class FontMetrics
{
	/// <summary>
	/// Pairs a text label with an integer count, with no behavior of its own.
	/// </summary>
	public class GlyphMetric
	{
		public string Label;

		public int Count;
	}
}
