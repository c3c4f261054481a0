using System;

/// <summary>
/// Represents the license check of a product without any license.
/// </summary>
internal sealed class UnlicensedProduct<T> : ILicenseCheck<T>
	where T : LicensedProduct, new()
{
	private T _product;

	/// <summary>
	/// Initializes a new instance of the <see cref="UnlicensedProduct{T}"/> class.
	/// </summary>
	/// <param name="product">The product without license.</param>
	public UnlicensedProduct(T product)
	{
		// The product is stored as given. A null product is returned as null.
		_product = product;
	}

	/// <summary>
	/// Gets the product.
	/// </summary>
	public T Product
	{
		get { return _product; }
	}

	/// <summary>
	/// Gets the state of this license.
	/// </summary>
	public LicenseState LicenseState
	{
		get { return LicenseState.NoLicense; }
	}

	/// <summary>
	/// Gets a descriptive text for this license state.
	/// </summary>
	public string StatusMessage
	{
		get
		{
			return "No License";
		}
	}

	/// <summary>
	/// Gets a value indicating whether the license requires activation.
	/// </summary>
	public bool RequiresActivation
	{
		get
		{
			return false;
		}
	}

	// ------------------------------------------------------------------------
	// properties

	public string LicenseeName
	{
		get { return null; }
	}

	public string LicenseeCompany
	{
		get { return null; }
	}

	public string LicenseeEmail
	{
		get { return null; }
	}

	public string LicenseeAddress
	{
		get { return null; }
	}

	public string LicenseeCountry
	{
		get { return null; }
	}

	public bool IsLicensed
	{
		// Follows host detection only. It is true at run time and false at design time.
		get { return DesignTimeDetector.IsLicensed; }
	}

	public bool IsValidated
	{
		get { return true; }
		// Writes are ignored, and IsValidated always reads true.
		set { }
	}

	public bool IsDesignTimeOnly
	{
		get { return false; }
	}

	public DateTime BaseDate
	{
		get { return DateTime.MinValue; }
	}

	// ------------------------------------------------------------------------
	// methods

	public int GetDaysRemaining()
	{
		// Always zero days remaining, since there is no evaluation period.
		return 0;
	}

	public void GetLicenseStatus(out LicenseState state, out string message)
	{
		state = LicenseState;
		message = StatusMessage;
	}
}
