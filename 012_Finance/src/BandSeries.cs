using System.Linq;
using C1.Chart;
using C1.WPF.Chart;

/// <summary>
/// An indicator drawn as three lines: the upper, middle and lower band, computed over the last points of the
/// source data.
/// </summary>
internal class BandSeries : Series, IIndicatorSeries
{
	/// <summary>
	/// Gets or sets the X values of the computed points.
	/// </summary>
	public double[] XVals { get; set; }

	/// <summary>
	/// Gets or sets the values of the upper band.
	/// </summary>
	public double[] UpperYVals { get; set; }

	/// <summary>
	/// Gets or sets the values of the middle band.
	/// </summary>
	public double[] MiddleYVals { get; set; }

	/// <summary>
	/// Gets or sets the values of the lower band.
	/// </summary>
	public double[] LowerYVals { get; set; }

	/// <summary>
	/// Gets or sets the number of points of the source data the bands were computed from.
	/// </summary>
	public int OriginalLength { get; set; }

	/// <summary>
	/// The X values, or all three bands' values for Y, so that the axes cover every line.
	/// </summary>
	public override double[] GetValues(int dim)
	{
		if (dim == 0)
			return XVals;
		if (UpperYVals == null || MiddleYVals == null || LowerYVals == null)
			return null;
		return UpperYVals.Concat(MiddleYVals).Concat(LowerYVals).ToArray();
	}
}
