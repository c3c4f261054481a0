// Stand-in for the outside licence provider that C1.Util.Licensing.ProviderInfo calls. It always refuses:
// it hands out no licence, no evaluation days and shows nothing. No key is read, made or stored here.
using System;
using System.ComponentModel;

namespace GrapeCity.Common
{
    public class C1GCWpfLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Always refuses: no licence for any type or instance.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return null;
        }

        /// <summary>
        /// No evaluation period is granted.
        /// </summary>
        public int GetEvaluationDaysLeft()
        {
            return 0;
        }

        /// <summary>
        /// No about box has been shown by this provider.
        /// </summary>
        public object GetAboutBoxDisplayed()
        {
            return null;
        }

        /// <summary>
        /// The provider's about box is not part of this stand-in: nothing is shown.
        /// </summary>
        public void DisplayAboutBox(object instance)
        {
        }
    }
}
