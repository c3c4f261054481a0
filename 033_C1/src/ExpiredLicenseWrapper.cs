using System;

/// <summary>
/// Represents the decorated license check, which reports the expired product license state.
/// </summary>
internal sealed class ExpiredLicenseWrapper<T> : ILicenseCheck<T>
	where T : LicensedProduct, new()
{
	private ILicenseCheck<T> _inner;

	/// <summary>
	/// Initializes a new instance of the <see cref="ExpiredLicenseWrapper{T}"/> class.
	/// </summary>
	/// <param name="inner">The decorated license check.</param>
	public ExpiredLicenseWrapper(ILicenseCheck<T> inner)
	{
		// Every member except the state, message, activation and design-time flags forwards to
		// this inner check.
		_inner = inner;
	}

	/// <summary>
	/// Gets the licensed product.
	/// </summary>
	public T Product
	{
		get { return _inner.Product; }
	}

	/// <summary>
	/// Gets the state of this license.
	/// </summary>
	public LicenseState LicenseState
	{
		get { return LicenseState.Expired; }
	}

	/// <summary>
	/// Gets a descriptive text for this license state.
	/// </summary>
	public string StatusMessage
	{
		get
		{
			// The same text that ProviderInfoWPF looks for to surface expired licenses at design
			// time.
			return "Product License, Expired";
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
		get { return _inner.LicenseeName; }
	}

	public string LicenseeCompany
	{
		get { return _inner.LicenseeCompany; }
	}

	public string LicenseeEmail
	{
		get { return _inner.LicenseeEmail; }
	}

	public string LicenseeAddress
	{
		get { return _inner.LicenseeAddress; }
	}

	public string LicenseeCountry
	{
		get { return _inner.LicenseeCountry; }
	}

	public bool IsLicensed
	{
		// Forwarded unchanged, so an expired wrapper can still report IsLicensed as true.
		get { return _inner.IsLicensed; }
	}

	public bool IsValidated
	{
		get { return _inner.IsValidated; }
		set { _inner.IsValidated = value; }
	}

	public bool IsDesignTimeOnly
	{
		get { return false; }
	}

	public DateTime BaseDate
	{
		get { return _inner.BaseDate; }
	}

	// ------------------------------------------------------------------------
	// methods

	public int GetDaysRemaining()
	{
		return _inner.GetDaysRemaining();
	}

	public void GetLicenseStatus(out LicenseState state, out string message)
	{
		// The inner call still runs, but its outputs are always overwritten with the Expired state
		// and message.
		_inner.GetLicenseStatus(out state, out message);
		state = LicenseState;
		message = StatusMessage;
	}
}
