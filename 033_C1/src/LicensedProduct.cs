using System;

/// <summary>
/// Describes a product that a license check is made for.
/// </summary>
internal abstract class LicensedProduct
{
	public abstract Guid ProductId { get; }

	public abstract string ProductName { get; }

	public abstract Version ProductVersion { get; }
}

/// <summary>
/// State of the license of a <see cref="LicensedProduct"/>.
/// </summary>
internal enum LicenseState
{
	NoLicense,
	Expired
}

/// <summary>
/// The result of a license check for a product.
/// </summary>
internal interface ILicenseCheck<T>
	where T : LicensedProduct, new()
{
	T Product { get; }
	LicenseState LicenseState { get; }
	string StatusMessage { get; }
	bool RequiresActivation { get; }
	string LicenseeName { get; }
	string LicenseeCompany { get; }
	string LicenseeEmail { get; }
	string LicenseeAddress { get; }
	string LicenseeCountry { get; }
	bool IsLicensed { get; }
	bool IsValidated { get; set; }
	bool IsDesignTimeOnly { get; }
	DateTime BaseDate { get; }
	int GetDaysRemaining();
	void GetLicenseStatus(out LicenseState state, out string message);
}
