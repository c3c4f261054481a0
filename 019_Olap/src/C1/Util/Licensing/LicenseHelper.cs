using System;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Runs the licence check of a licensed control.
    /// </summary>
    internal static class LicenseHelper
    {
        /// <summary>
        /// Validates the licence of <paramref name="type"/> for <paramref name="instance"/> through
        /// <see cref="ProviderInfo"/>; a missing licence throws a <see cref="System.ComponentModel.LicenseException"/>.
        /// </summary>
        internal static LicenseInfo License(Type type, object instance)
        {
            return ProviderInfo.Validate(type, instance);
        }
    }
}
