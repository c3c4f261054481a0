namespace C1.Util.Licensing
{
	/// <summary>
	/// State of a license validated by <see cref="ProviderInfo"/>.
	/// </summary>
	internal enum LicenseStatus
	{
		Licensed,
		Expired,
		Exception
	}
}
