/*
 * Validates a WPF element's license by passing it to ProviderInfoWPF.Validate with the nag flag
 * off and the domain test on unless told otherwise, and keeps a class-wide flag that stays set
 * once any call returns a valid license.
 */
using C1.Util.Licensing;
using System;
using System.Windows;

namespace C1.Util.Licensing
{
    internal static class ProviderInfoWPFEnt
    {
        static bool _isLicensed = false;

        /// <summary>
        /// Validates the trial period or license key.
        /// </summary>
        /// <returns>The same as <see cref="ProviderInfo.Validate(Type,object,bool,bool)"/> function.</returns>
        internal static LicenseInfo Validate(Type type, FrameworkElement instance)
        {
            return Validate(type, instance, true);
        }

        internal static LicenseInfo Validate(Type type, FrameworkElement instance, bool testDomain)
        {

            LicenseInfo lic = ProviderInfoWPF.Validate(type, instance, testDomain, false);
            _isLicensed |= lic.IsValid;
            return lic;
        }
    }
}
