namespace C1.Chart.Finance
{
	/// <summary>
	/// Specifies the data field names to be used for calculation of indicators.
	/// </summary>
	public enum DataFields
	{
		/// <summary>
		/// Indicates a bound column named Close for an X or Y value.
		/// </summary>
		Close,

		/// <summary>
		/// Indicates a bound column named High for an X or Y value.
		/// </summary>
		High,

		/// <summary>
		/// Indicates a bound column named Low for an X or Y value.
		/// </summary>
		Low,

		/// <summary>
		/// Indicates a bound column named Open for an X or Y value.
		/// </summary>
		Open,

		/// <summary>
		/// Indicates a bound column named HighLow for an X or Y value.
		/// </summary>
		HighLow,

		/// <summary>
		/// Indicates a bound column named HL2 for an X or Y value.
		/// </summary>
		HL2,

		/// <summary>
		/// Indicates a bound column named HLC3 for an X or Y value.
		/// </summary>
		HLC3,

		/// <summary>
		/// Indicates a bound column named HLOC4 for an X or Y value.
		/// </summary>
		HLOC4
	}


}
