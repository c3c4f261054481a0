internal partial class RangeLookupProvider
{
	/// <summary>
	/// The lookup that Instance creates. Its range data is hidden in the product and is not written
	/// here, so it maps no character (Lookup returns 0).
	/// </summary>
	private class DefaultRangeLookup : RangeLookupProvider.RangeLookup
	{
		internal DefaultRangeLookup()
			: base(string.Empty)
		{
		}
	}
}
