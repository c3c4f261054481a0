/// <summary>
/// Marks a series drawn by one of the financial chart types (bricks, segments).
/// </summary>
internal interface IFinancialSeries
{
}

/// <summary>
/// A series computed from the source data of another series.
/// </summary>
internal interface IIndicatorSeries
{
	/// <summary>
	/// The number of points of the source data; the computed values cover its last points.
	/// </summary>
	int OriginalLength { get; }
}

/// <summary>
/// Marks an indicator drawn over the source series, on the same axes.
/// </summary>
internal interface IOverlaySeries
{
}
