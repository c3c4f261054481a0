using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using GrapeCity.Common;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Provides information about the licensing status for the controls.
    /// </summary>
    internal class ProviderInfo : LicenseProvider
    {
        // ------------------------------------------------------------------------
        // general methods

        /// <summary>
        /// Gets a license for the instance or type of component.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // Standard LicenseProvider entry point. The context and allowExceptions are ignored.
            return Validate(type, instance);
        }

        /// <summary>
        /// Validates the trial period or license key.
        /// </summary>
        /// <param name="type">Type of control to check.</param>
        /// <param name="instance">The component or control class that requires the license to be validated.</param>
        /// <returns>The same as <see cref="ProviderInfo.Validate(Type, object, bool)"/> function.</returns>
        internal static LicenseInfo Validate(Type type, object instance)
        {
            return Validate(type, instance, true);
        }

        /// <summary>
        /// Validates the trial period or license key.
        /// </summary>
        /// <param name="type">Type of control to check.</param>
        /// <param name="instance">The component or control class that requires the license to be validated.</param>
        /// <param name="showNagDialog">True, if needed to show nagging dialog.</param>
        /// <returns>The same as <see cref="ProviderInfo.Validate(Type, object, bool, bool)"/> function.</returns>
        internal static LicenseInfo Validate(Type type, object instance, bool showNagDialog)
        {
            return Validate(type, instance, showNagDialog, true);
        }

        /// <summary>
        /// Validates the trial period or license key.
        /// </summary>
        /// <param name="type">Type of control to check.</param>
        /// <param name="instance">The component or control class that requires the license to be validated.</param>
        /// <param name="showNagDialog">True, if needed to show nagging dialog.</param>
        /// <param name="useAppDomainTest">True if AppDomain checking enabled for trial mode. False if useAppDomainTest disabled for eval mode.</param>
        /// <returns>The license information for the type.</returns>
        /// <remarks>The license of the executing assembly is cached once it is valid.</remarks>
        internal static LicenseInfo Validate(Type type, object instance, bool showNagDialog, bool useAppDomainTest)
        {
            LicenseInfo result = null;
            // Only types from this assembly can use or fill the cached result. Types from other
            // assemblies are validated every time.
            bool c1assemblyType = type != null && type.Assembly.FullName == Assembly.GetExecutingAssembly().FullName;
            if (c1assemblyType && _gcLicenseInfo != null && _gcLicenseInfo.IsValid)
            {
                return _gcLicenseInfo;
            }

            var licManager = LicenseManager.CurrentContext;
            string cachedKey = null;
            bool allowExceptions = true;
            // The key is set to empty for the duration of the provider call, then reset to null
            // unless a product license is found.
            _gcLicenseKey = string.Empty;
            var lic = gcLicProvider.GetLicense(LicenseManager.CurrentContext, type, instance, allowExceptions);
            _gcLicenseKey = null;
            if (lic != null)
            {
                cachedKey = lic.LicenseKey;
                // Ordinal prefixes distinguish product and trial keys. A key matching neither
                // leaves result null.
                if (cachedKey.StartsWith("Product License", StringComparison.Ordinal))
                {
                    _gcLicenseKey = cachedKey;
                    // An expired product license throws. Its key text becomes the inner exception,
                    // which ProviderInfoWPF inspects for "Product License, Expired".
                    if (cachedKey.Contains("Expired"))
                    {
                        var exc = new LicenseException(type).Message;
                        var ie = new LicenseException(type, instance, cachedKey, null);
                        throw new LicenseException(type, instance, exc, ie);
                    }
                    result = new LicenseInfo(type, LicenseStatus.Licensed);
                }
                else if (cachedKey.StartsWith("Trial License", StringComparison.Ordinal))
                {
                    if (cachedKey.Contains("Expired"))
                        result = new LicenseInfo(type, LicenseStatus.Expired);
                    else
                        result = new LicenseInfo(type, LicenseStatus.Licensed);

                    // Assigning days left of zero or less also switches the status to Expired,
                    // through the LicenseInfo setter.
                    result.EvaluationDaysLeft = gcLicProvider.GetEvaluationDaysLeft();
                }
            }
            else
            {
                // A null license from the provider is always treated as a failure.
                throw new LicenseException(type);
            }

            // A null result is cached too, but it never short-circuits later calls because the
            // cache check requires IsValid.
            if (c1assemblyType)
                _gcLicenseInfo = result;

            return result;
        }

        // ********************************************************************
        // internal methods

        internal static void _doBreak()
        {

        }

        internal static void Nag(Type type, LicenseInfo li, bool designTime)
        {
            var daysLeft = li.EvaluationDaysLeft;
            // Outside design time, only the day count decides. Zero or fewer days left throws.
            if ((designTime && li != null && !li.IsValid && li.IsExpired) ||
                li.EvaluationDaysLeft <= 0)
            {
                throw new LicenseException(li.Type);
            }
        }

        /// <summary>
        /// Validates the trial period or license key.
        /// </summary>
        /// <param name="type">Type of control to check.</param>
        /// <param name="instance">The component or control class that requires the license to be validated.</param>
        /// <param name="callingAsm">Try to run calling assembly.</param>
        /// <param name="runtimeKey">Run-time key to check proper status.</param>
        internal static LicenseInfo Validate(Type type, object instance, Assembly callingAsm, string runtimeKey)
        {
            _doBreak();
            // Rejected callers get an Exception-status info rather than a thrown exception.
            if (!IsC1Assembly(callingAsm) || !runtimeKey.StartsWith("c1v01"))
                return new LicenseInfo(type, LicenseStatus.Exception);
            return Validate(type, instance);
        }

        /// <summary>
        /// Returns the given license info, or the cached one when none is given and a license key is present.
        /// </summary>
        internal static LicenseInfo newLicenseStatus(LicenseInfo licInfo, string licenseKey)
        {
            // The cached info is used only when no info is given and a key is present. A null key
            // returns null unchanged.
            if (licInfo == null && licenseKey != null)
                licInfo = _gcLicenseInfo;
            return licInfo;
        }

        /// <summary>
        /// Launches the About dialog, which provides general information about the licensing status.
        /// </summary>
        /// <param name="instance">The component or control class that requires the license to be validated.</param>
        internal static void ShowAboutBox(object instance)
        {
            // The license is fetched first only at design time and only if the provider reports no
            // box shown yet.
            if (gcLicProvider.GetAboutBoxDisplayed() == null && LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                // For controls from another assembly, that assembly's own ProviderInfo is called
                // by reflection, and nothing is displayed here.
                if (Assembly.GetExecutingAssembly() != instance.GetType().Assembly)
                {
                    // the about box belongs to the control assembly: call its own provider
                    MethodInfo mi = GetC1Type(instance).Assembly.GetType("C1.Util.Licensing.ProviderInfo")
                        .GetMethod("ShowAboutBox", BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(object) }, null);
                    mi?.Invoke(null, new object[] { instance });
                    return;
                }
                else
                {
                    if (gcLicProvider.GetAboutBoxDisplayed() == null && LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                    {
                        gcLicProvider.GetLicense(LicenseManager.CurrentContext, instance.GetType(), instance, false);
                    }
                }
            }
            gcLicProvider.DisplayAboutBox(instance);
        }

        private static void ShowAboutBox(Type type, LicenseInfo licInfo)
        {
            // The type needs a public parameterless constructor. Otherwise GetConstructor returns
            // null and the invoke throws.
            object dialog = type.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
            gcLicProvider.DisplayAboutBox(dialog);
        }

        internal static void ShowAboutBox(Type type, LicenseInfo licInfo, bool designTime)
        {
            ShowAboutBox(type, null);
        }

        // ********************************************************************
        #region internal Helpers
        internal static Type GetC1Type(object instance)
        {
            // Walks up the base types and returns the most derived type from an assembly marked
            // with C1ProductInfoAttribute, or null.
            for (Type type = instance.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (IsC1Assembly(type.Assembly))
                    return type;
            }
            return null;
        }

        private static bool IsC1Assembly(Assembly asm)
        {
            // Matched by the attribute's type name, so an attribute of that name from any assembly
            // qualifies.
            foreach (var attr in asm.GetCustomAttributes(false))
                if (attr.GetType().Name == "C1ProductInfoAttribute")
                    return true;
            return false;
        }

        #endregion

        #region internal fields

        private static C1GCWpfLicenseProvider gcLicProvider = new C1GCWpfLicenseProvider();
        private static string _gcLicenseKey = null;

        internal static LicenseInfo _gcLicenseInfo = null;

        #endregion
    }
}
