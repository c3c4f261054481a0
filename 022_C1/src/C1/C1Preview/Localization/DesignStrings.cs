/*
 * Holds the resource manager and the UI culture used for designer strings. Nested static
 * properties request each string from StringsManager.GetString, passing their own getter through
 * MethodBase.GetCurrentMethod together with an English fallback text.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Globalization;

#pragma warning disable 1591

namespace C1.C1Preview.Localization
{
    public static class DesignStrings
    {
        private static ResourceManager _rm;

        private static CultureInfo _ci;

        public static ResourceManager ResourceManager
        {
            get { return _rm; }
            set { _rm = value; }
        }

        public static CultureInfo UICulture
        {
            // Resolved once and then cached. The current UI culture is kept only if its name
            // starts with ko, zh or en; otherwise Japanese is used, so de-DE becomes ja while
            // en-GB stays. Later changes to CurrentUICulture are not picked up.
            get { 
                if (_ci == null)
                {
                    _ci = CultureInfo.CurrentUICulture;
                    if (!_ci.Name.StartsWith("ko") && !_ci.Name.StartsWith("zh") && !_ci.Name.StartsWith("en"))
                    {
                        _ci = new CultureInfo("ja");
                    }
                }
                return _ci;
            }
        }

        public static class C1PrintDocument
        {
            public static string ViewersForDocumentCaption
            {
                get
                {
                    return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Viewers for this document");
                }
            }
            public static string MoreViewersExist
            {
                get
                {
                    return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Note: more viewers are available...");
                }
            }
        }
    }
}
