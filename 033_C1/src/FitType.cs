namespace C1.WPF.C1Chart.Extended
{
	/// <summary>
	/// Kind of curve that <see cref="TrendLine"/> and CurveFitter fit to the data.
	/// </summary>
	public enum FitType
	{
		Polynom,
		Exponent,
		Logarithmic,
		Power,
		Fourier,
		MinX,
		MinY,
		MaxX,
		MaxY,
		AverageX,
		AverageY
	}
}
