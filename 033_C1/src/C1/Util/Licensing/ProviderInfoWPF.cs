using System;
using System.ComponentModel;
using System.Windows;

namespace C1.Util.Licensing
{
	/// <summary>
	/// Provides information about the licensing status for the WPF controls.
	/// </summary>
	internal static class ProviderInfoWPF
	{
		/// <summary>
		/// Sticky flag: once any validation succeeds, it stays true for the process lifetime.
		/// </summary>
		static bool _isLicensed = false;

		/// <summary>
		/// Validates the trial period or license key.
		/// </summary>
		/// <returns>The same as <see cref="ProviderInfo.Validate(Type, object, bool, bool)"/> function.</returns>
		internal static LicenseInfo Validate(Type type, FrameworkElement instance)
		{
			return Validate(type, instance, true);
		}

		/// <summary>
		/// allDesignTime true throws whenever design time is detected. False throws only inside a
		/// recognized designer or test host process.
		/// </summary>
		static void throwDesignTimeException(Type type, bool allDesignTime)
		{
			if ((allDesignTime && DesignTimeDetector.IsDesignTime) ||
				(!allDesignTime && DesignTimeDetector.IsDesignHost()))
			{
				throw new LicenseException(type);
			}
		}
		internal static void ValidateInternal(Type type, FrameworkElement instance)
		{
			// Skips all checks once a valid license was seen and the code is running outside
			// design time.
			if (_isLicensed && DesignTimeDetector.IsLicensed)
				return;

			LicenseInfo lic = null;
			try
			{
				lic = ProviderInfo.Validate(type, instance, false /*showNagDialog*/, true /*useAppDomainTest*/);
			}
			catch (LicenseException ex)
			{
				lic = new LicenseInfo(type, LicenseStatus.Exception);
				// design-mode time: for expired or non-standard licenses throw the exception too, 
				// in order to make it obvious to the developer why the control does not work;
				// other types of license issues are ignored:
				bool allDesignTime = (ex.InnerException == null ||
					(ex.InnerException != null && ex.InnerException.Message.Contains("Product License, Expired")));
				throwDesignTimeException(type, allDesignTime);
			}
			catch
			{
				lic = new LicenseInfo(type, LicenseStatus.Exception);
				throwDesignTimeException(type, true /*allDesignTime*/);
			}
			// Never clears the flag. A failed check after a success keeps it true.
			_isLicensed |= lic.IsValid;
		}

		/// <summary>
		/// Never shows the nag dialog. showNag is accepted but not passed on.
		/// </summary>
		internal static LicenseInfo Validate(Type type, FrameworkElement instance, bool testDomain, bool showNag = true)
		{
			LicenseInfo lic = null;
			try
			{
				lic = ProviderInfo.Validate(type, instance, false /*showNagDialog*/, testDomain);
			}
			catch (LicenseException ex)
			{
				lic = new LicenseInfo(type, LicenseStatus.Exception);
				// design-mode time: for expired or non-standard licenses throw the exception too, 
				// in order to make it obvious to the developer why the control does not work;
				// other types of license issues are ignored:
				bool allDesignTime = (ex.InnerException != null && ex.InnerException.Message.Contains("Product License, Expired"));
				throwDesignTimeException(type, allDesignTime);
			}
			catch
			{
				lic = new LicenseInfo(type, LicenseStatus.Exception);
				throwDesignTimeException(type, true /*allDesignTime*/);
			}
			_isLicensed |= lic.IsValid;
			return lic;
		}
	}
}
