// Stand-in for the Windows helper library's localization (outside code): looks up a string in the
// ResourceManager of a strings class, falling back on the text the caller gives.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace C1.Win.Localization
{
    /// <summary>
    /// Finds localized strings. A strings class (such as DesignStrings) exposes a static
    /// ResourceManager and may expose a static UICulture; the key of a string property is its path
    /// below the strings class, such as "C1PrintDocument.MoreViewersExist".
    /// </summary>
    internal static class StringsManager
    {
        /// <summary>The string of the property whose getter is method, or defaultText when no resource has it.</summary>
        internal static string GetString(MethodBase method, string defaultText)
        {
            string name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
            Type type = method.DeclaringType;
            while (type.DeclaringType != null)
            {
                name = type.Name + "." + name;
                type = type.DeclaringType;
            }
            return GetString(type, name, defaultText);
        }

        /// <summary>The string stored under key in the resources of stringsType, or defaultText.</summary>
        internal static string GetString(Type stringsType, string key, string defaultText)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo rmProperty = stringsType.GetProperty("ResourceManager", flags);
            ResourceManager rm = rmProperty != null ? rmProperty.GetValue(null, null) as ResourceManager : null;
            if (rm == null)
                return defaultText;
            PropertyInfo cultureProperty = stringsType.GetProperty("UICulture", flags);
            CultureInfo culture = cultureProperty != null ? cultureProperty.GetValue(null, null) as CultureInfo : CultureInfo.CurrentUICulture;
            try
            {
                return rm.GetString(key, culture) ?? defaultText;
            }
            catch (MissingManifestResourceException)
            {
                return defaultText;
            }
        }
    }

    /// <summary>A description looked up in the resources of a strings class.</summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class C1DescriptionAttribute : DescriptionAttribute
    {
        private readonly Type _stringsType;
        private readonly string _key;
        private bool _localized;

        public C1DescriptionAttribute(Type stringsType, string key, string description)
            : base(description)
        {
            _stringsType = stringsType;
            _key = key;
        }

        public override string Description
        {
            get
            {
                if (!_localized)
                {
                    DescriptionValue = StringsManager.GetString(_stringsType, _key, DescriptionValue);
                    _localized = true;
                }
                return DescriptionValue;
            }
        }
    }

    /// <summary>A category name looked up in the resources of a strings class.</summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class C1CategoryAttribute : CategoryAttribute
    {
        private readonly Type _stringsType;
        private readonly string _key;

        public C1CategoryAttribute(Type stringsType, string categoryName)
            : this(stringsType, categoryName, categoryName)
        {
        }

        public C1CategoryAttribute(Type stringsType, string key, string categoryName)
            : base(categoryName)
        {
            _stringsType = stringsType;
            _key = key;
        }

        protected override string GetLocalizedString(string value)
        {
            return StringsManager.GetString(_stringsType, _key, value);
        }
    }
}
