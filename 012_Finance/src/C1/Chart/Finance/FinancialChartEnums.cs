using System;

namespace C1.Chart.Finance
{
	/// <summary>
	/// Specifies the functions to be used for the calculation of the moving average.
	/// </summary>
	public enum MovingAverageType
	{
		/// <summary>
		/// Indicates the Simple Moving Average.
		/// </summary>
		Simple,

		/// <summary>
		/// Indicates an Exponential Moving Average.
		/// </summary>
		Exponential
	}

	/// <summary>
	/// Specifies the chart type.
	/// </summary>
	public enum FinancialChartType
	{
		/// <summary>
		/// Indicates the Column chart type.
		/// </summary>
		Column,

		/// <summary>
		/// Indicates the Scatter chart type.
		/// </summary>
		Scatter,

		/// <summary>
		/// Indicates the Line chart type.
		/// </summary>
		Line,

		/// <summary>
		/// Indicates the LineSymbols chart type.
		/// </summary>
		LineSymbols,

		/// <summary>
		/// Indicates the Area chart type.
		/// </summary>
		Area,

		/// <summary>
		/// Indicates the Candlestick chart type.
		/// </summary>
		Candlestick,
		
		/// <summary>
		/// Indicates the HighLowOpenClose chart type.
		/// </summary>
		HighLowOpenClose,

		/// <summary>
		/// Indicates the HeikinAshi chart type.
		/// </summary>
		HeikinAshi,

		/// <summary>
		/// Indicates the LineBreak chart type.
		/// </summary>
		LineBreak,

		/// <summary>
		/// Indicates the Renko chart type.
		/// </summary>
		Renko,

		/// <summary>
		/// Indicates the Kagi chart type.
		/// </summary>
		Kagi,

		/// <summary>
		/// Indicates the ColumnVolume chart type.
		/// </summary>
		ColumnVolume,

		/// <summary>
		/// Indicates the EquiVolume chart type.
		/// </summary>
		EquiVolume,

		/// <summary>
		/// Indicates the CandleVolume chart type.
		/// </summary>
		CandleVolume,

		/// <summary>
		/// Indicates the ArmsCandleVolume chart type.
		/// </summary>
		ArmsCandleVolume,

		/// <summary>
		/// Indicates the PointAndFigure chart type.
		/// </summary>
		PointAndFigure
	}

	/// <summary>
	/// Specifies the function to be used for calculation the ranges of a Kagi chart.
	/// </summary>
	public enum RangeMode
	{
		/// <summary>
		/// Uses the specified fixed value, in chart units, to compute ranges.
		/// Specifies RangeMode.Fixed in the chart's RangeMode property and specifies
		/// the fixed value, in chart units, in the chart's RangeFixedSize property.
		/// </summary>
		Fixed,

		/// <summary>
		/// Calculates the Average True Range (ATR) based on the trading period specified
		/// in the RangePeriod property. To compute ATR-based ranges the chart would have to 
		/// have Open, High, and Low as data fields.
		/// </summary>
		ATR,

		/// <summary>
		/// Calculates the ranges as of a percentage specified in RangePercentSize property.
		/// </summary>
		Percentage
	}

	/// <summary>
	/// Specifies the scaling method of a Point and Figure chart.
	/// </summary>
	public enum PointAndFigureScaling
	{
		/// <summary>
		/// Calculates the Box Size as a percent of the number of different data
		/// for example, one percent of 200 different data points is 2 different
		/// and one percent of 120 different data points is 1 different. (high+low/2)
		/// </summary>
		Traditional,

		/// <summary>
		/// Use the specified fixed value in the <see cref="FinancialChart.PointAndFigureBoxSize"/>
		/// property as Box size. It can take the maximum value of 9999.99999
		/// </summary>
		Fixed,

		/// <summary>
		/// Calculates Box size if the mode is dynamic based upon Average True Range (ATR)
		/// in recent data points (min of 14 points). If not found, calculates the box size
		/// as 2.5% of the recent close (more than 0), else defaults to 0.001.
		/// </summary>
		Dynamic
	}
}
