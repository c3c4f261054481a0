/*
 * Declares three read-only indicator overlay series contracts that expose their computed values as
 * double arrays, each alongside an XValues array. The Alligator contract also exposes three
 * integer shifts, one named for each of its three lines.
 */
using C1.Chart;

internal interface IIchimokuSeries : IIndicatorSeries, IOverlaySeries, ISeries, IStyleProvider
{
	double[] XValues { get; }

	double[] ConversionLine { get; }

	double[] BaseLine { get; }

	double[] LeadingSpanA { get; }

	double[] LeadingSpanB { get; }

	double[] LaggingSpan { get; }
}

internal interface IAlligatorSeries : IIndicatorSeries, IOverlaySeries, ISeries, IStyleProvider
{
	double[] XValues { get; }

	double[] AlligatorJaw { get; }

	double[] AlligatorTeeth { get; }

	double[] AlligatorLips { get; }

	int JawShift { get; }

	int TeethShift { get; }

	int LipsShift { get; }
}

internal interface IVectorSeries : IIndicatorSeries, IOverlaySeries, ISeries, IStyleProvider
{
	double[] XValues { get; }

	double[] YValues { get; }
}
