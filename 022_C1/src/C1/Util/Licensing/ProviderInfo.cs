/*
 * Validates license requests by asking a shared gcLicProvider for a license and turning the
 * returned key text into a LicenseInfo. GetLicense and the shorter Validate overloads all end in
 * the four-argument Validate, which keeps a cached LicenseInfo for types from this assembly and
 * returns it while it is valid. Nag raises a LicenseException for expired or used-up evaluations.
 * ShowAboutBox passes an instance to gcLicProvider.mmq, forwarding through reflection to another
 * assembly's ProviderInfo when the instance's type lives there.
 */
using System;
using System.ComponentModel;

namespace C1.Util.Licensing
{
    internal class ProviderInfo : LicenseProvider
    {
        private static GrapeCity.Common.C1GCWpfLicenseProvider gcLicProvider = new GrapeCity.Common.C1GCWpfLicenseProvider();
        private static string _gcLicenseKey = null;
        /// <summary>
        /// Cached result for types from this assembly; replaced on every check that misses the
        /// cache, even by an expired or null result.
        /// </summary>
        internal static LicenseInfo _gcLicenseInfo = null;

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return Validate(type, instance);
        }

        internal static LicenseInfo Validate(Type type, object instance)
        {
            return Validate(type, instance, true);
        }

        internal static LicenseInfo Validate(Type type, object instance, bool showNagDialog)
        {
            return Validate(type, instance, showNagDialog, true);
        }


        internal static LicenseInfo Validate(Type type, object instance, bool showNagDialog, bool useAppDomainTest)
         {
            LicenseInfo licInfo = null;

            // Compares full assembly names, so only types from the executing assembly share the
            // cache.
            bool isThisLicense = (type != null) && (type.Assembly.FullName == System.Reflection.Assembly.GetExecutingAssembly().FullName);
            if (isThisLicense && _gcLicenseInfo != null && _gcLicenseInfo.IsValid)
            {
                return _gcLicenseInfo;
            }

            String licenseKey = null;
            bool allowExceptions = true;
            _gcLicenseKey = string.Empty;
            License lic = gcLicProvider.GetLicense(LicenseManager.CurrentContext, type, instance,allowExceptions);
            _gcLicenseKey = null;
            if (lic != null)
            {
                licenseKey = lic.LicenseKey;
                // Key text decides the state by ordinal prefix. "Product License" is valid unless
                // it contains "Expired", in which case a LicenseException is thrown with the key
                // as the inner exception's message. "Trial License" gives Valid or Expired, with
                // days left taken from mms. Any other prefix leaves licInfo null, and null is
                // returned.
                if (licenseKey.StartsWith("Product License", StringComparison.Ordinal))
                {
                    _gcLicenseKey = licenseKey;
                    if (licenseKey.Contains("Expired"))
                    {
                        string message = new LicenseException(type).Message;
                        LicenseException le1 = new LicenseException(type, instance, licenseKey, null);
                        throw new LicenseException(type, instance, message, le1);
                    }
                    licInfo = new LicenseInfo(type, LicenseState.Valid);
                }
                else if (licenseKey.StartsWith("Trial License", StringComparison.Ordinal))
                {
                    if (licenseKey.Contains("Expired"))
                    {
                        licInfo = new LicenseInfo(type, LicenseState.Expired);
                    }
                    else
                    {
                        licInfo = new LicenseInfo(type, LicenseState.Valid);
                    }
                    // Assigning runs the LicenseInfo setter, so a value of 0 or less turns even a
                    // Valid trial into Expired.
                    licInfo.EvaluationDaysLeft = gcLicProvider.mms();
                }
            }
            else
            { throw new LicenseException(type); }

            if (isThisLicense) // cache while chekcing veltenor dlls
            {
                _gcLicenseInfo = licInfo;
            }

            return licInfo;
        }

        internal static void _doBreak()
        {
        }

        internal static void Nag(Type type, LicenseInfo li, bool designTime)
        {
            // Days are read before the design-time test, so li must not be null. A valid product
            // license yields 31 and passes; a trial whose count was set to 0 yields -1 and throws.
            int daysLeft = li.EvaluationDaysLeft;
            if (designTime)
            {
                if ((li != null) && (!li.IsValid) && (li.IsExpired))
                {
                    throw new LicenseException(li.Type);
                }
            }

            if (daysLeft <= 0)
            {
                throw new LicenseException(li.Type); 
            }
        }

        #region RUNTIME CHECKS

        internal static LicenseInfo Validate(Type type, object instance, System.Reflection.Assembly callingAsm, string runtimeKey)
        {
            _doBreak();
            // runtimeKey must be non-null for the prefix test; a failing assembly or key gives an
            // Invalid LicenseInfo instead of an exception.
            if (!IsC1Assembly(callingAsm) || !runtimeKey.StartsWith("c1v01"))
                return new LicenseInfo(type, LicenseState.Invalid);
            return Validate(type, instance);
        }

        internal static LicenseInfo newLicenseStatus(LicenseInfo licInfo, string licenseKey)
        {
            // Falls back to the cached result only when a key is given and no info was passed;
            // otherwise the argument is returned as is.
            if (licInfo == null && licenseKey != null)
            {
                licInfo = _gcLicenseInfo;
            }
            return licInfo;
        }
        #endregion

        internal static void ShowAboutBox(object instance)
        {
            // The redirect and the extra GetLicense call happen only when mmr returns null at
            // design time; otherwise mmq is called directly.
            if (gcLicProvider.mmr() == null && LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                // check 'instance' is in the same assembly, or a different assembly
                if (System.Reflection.Assembly.GetExecutingAssembly() != instance.GetType().Assembly)
                {
                    
                    Type c1Type = GetC1Type(instance);
                    // Finds ProviderInfo by name in the assembly that GetC1Type reports, so that
                    // assembly's static provider state handles the call, and this method returns
                    // right after.
                    Type lpType = c1Type.Assembly.GetType("C1.Util.Licensing.ProviderInfo");
                    var mi = lpType.GetMethod("ShowAboutBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static,null, new Type[]{ typeof(object)},null);
                    mi?.Invoke(null, new object[] { instance });
                    return;
                }
                else if (gcLicProvider.mmr() == null && LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                    gcLicProvider.GetLicense(LicenseManager.CurrentContext, instance.GetType(), instance, false); 
            }
            gcLicProvider.mmq(instance);
        }

        private static void ShowAboutBox(Type type, LicenseInfo licInfo)
        {
            // type needs a public parameterless constructor, since the instance is built from it.
            object instance = type.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
            gcLicProvider.mmq(instance);
        }

        // shows the about box for the specified type
        internal static void ShowAboutBox(Type type, LicenseInfo licInfo, bool designTime)
        {
            ShowAboutBox(type, (LicenseInfo)null);
        }

        #region Utilities

        // return type that identifies the C1 assembly containing specified instance
        internal static Type GetC1Type(object instance)
        {
            // Returns the most derived type whose assembly passes IsC1Assembly, stopping before
            // object; null if none does.
            for (Type t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType)
                if (IsC1Assembly(t.Assembly))
                    return t;
            return null;
        }

        private static bool IsC1Assembly(System.Reflection.Assembly asm)
        {
            var attrs = asm.GetCustomAttributes(false);
            // Matches by attribute type name only, so an attribute class with that name from any
            // assembly qualifies.
            foreach (Attribute attr in attrs)
                if (attr.GetType().Name == "C1ProductInfoAttribute")
                    return true;
            return false;
        }

        #endregion

    }
}
