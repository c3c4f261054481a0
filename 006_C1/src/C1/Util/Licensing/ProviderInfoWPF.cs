/*
 * Wraps ProviderInfo.Validate for WPF controls, turning any failure into a LicenseInfo with status
 * c.j. It throws a LicenseException only when throwDesignTimeException's conditions on o hold.
 * Each class keeps a static flag that becomes true once any validation returns a valid status, and
 * ValidateInternal skips all work when that flag and o.dh are both set. ProviderInfoWPFEnt
 * delegates to ProviderInfoWPF with showNag false.
 */
using System;
using System.ComponentModel;
using System.Windows;


namespace C1.Util.Licensing
{
	internal static class ProviderInfoWPF
	{
		static bool _isLicensed;
		#region -------------------- internal methods used by C1 SL controls

		internal static LicenseInfo Validate(Type type, FrameworkElement instance)
		{
			return Validate(type, instance, true, true);
		}

		static void throwDesignTimeException(Type type, bool allDesignTime)
		{
			// Parsed as (allDesignTime && o.di) || (!allDesignTime && o.dd()), so the flag selects
			// which condition applies.
			if (allDesignTime && o.di || !allDesignTime && o.dd())
				throw new LicenseException(type);
		}

		internal static void ValidateInternal(Type type, FrameworkElement instance)
		{
			if (_isLicensed && o.dh)
				return;
			LicenseInfo licInfo = null;
			try
			{
				licInfo = ProviderInfo.Validate(type, instance, false);
			}
			catch(LicenseException ex) // license with empty key or expired license
			{
				licInfo = new LicenseInfo(type, c.j);
				// True when there is no inner exception, as for a missing license, or when the
				// inner message marks an expired product key.
				bool allDesignTime = ex.InnerException == null || (ex.InnerException != null && ex.InnerException.Message.Contains("Product License, Expired"));
				throwDesignTimeException(type, allDesignTime);
			}
			catch
			{
				licInfo = new LicenseInfo(type, c.j);
				throwDesignTimeException(type, true);
			}
			// The |= keeps the flag true once it is set; an invalid result never clears it.
			_isLicensed |= licInfo.IsValid;
		}

		internal static LicenseInfo Validate(Type type, FrameworkElement instance, bool testDomain, bool showNag = true)
		{
			LicenseInfo licInfo = null;
			try
			{
				licInfo = ProviderInfo.Validate(type, instance, false, testDomain);
			}
			catch (LicenseException ex)
			{
				licInfo = new LicenseInfo(type, c.j);
				// Unlike ValidateInternal, a LicenseException with no inner exception counts as
				// false here.
				bool allDesignTime = ex.InnerException != null && ex.InnerException.Message.Contains("Product License, Expired");
				throwDesignTimeException(type, allDesignTime);
			}
			catch
			{
				licInfo = new LicenseInfo(type, c.j);
				throwDesignTimeException(type, true);
			}
			_isLicensed |= licInfo.IsValid;
			return licInfo;
		}
		#endregion
	}


	internal static class ProviderInfoWPFEnt
	{
		static bool _isLicensed;
		#region -------------------- internal  methods used by C1 SL Enterprise controls

		internal static LicenseInfo Validate(Type type, FrameworkElement instance)
		{
			return Validate(type, instance, true);
		}

		internal static LicenseInfo Validate(Type type, FrameworkElement instance, bool testDomain)
		{
			LicenseInfo licInfo = ProviderInfoWPF.Validate(type, instance, testDomain, false);
			_isLicensed |= licInfo.IsValid;
			return licInfo;
		}
		#endregion
	}
}
