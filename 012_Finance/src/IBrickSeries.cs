/*
 * Declares two read-only series contracts: one gives a high and low, X extent and trend direction;
 * the other gives segment start and end points and bounds.
 */
using C1.Chart;

internal interface IBrickSeries : IFinancialSeries, ISeries, IStyleProvider
{
	double High { get; }

	double Low { get; }

	object MaxX { get; }

	object MinX { get; }

	bool Uptrend { get; }
}

internal interface ISegmentSeries : IFinancialSeries, ISeries, IStyleProvider
{
	object StartX { get; }

	object EndX { get; }

	object StartY { get; }

	object EndY { get; }

	Region Bounds { get; }

}
