using System.Collections.Concurrent;
using System.Globalization;
using System.Resources;

namespace C1.WPF.Localization
{
    /// <summary>
    /// Looks up the control's localized strings in the string tables embedded in this assembly.
    /// </summary>
    internal static class C1Localizer
    {
        /// <summary>
        /// One manager per resource name, made on first use and kept: a manager reads its table
        /// once and keeps it. A name with no table embedded in this assembly is kept as null.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ResourceManager> _managers = new ConcurrentDictionary<string, ResourceManager>();

        /// <summary>
        /// Returns the string <paramref name="key"/> of the table <paramref name="tableName"/>, or
        /// <paramref name="defaultValue"/>.
        /// </summary>
        public static string GetString(string tableName, string key, string defaultValue)
        {
            return GetString(null, tableName, key, defaultValue);
        }

        /// <summary>
        /// Returns the string <paramref name="key"/> of the table <paramref name="tableName"/>, or
        /// <paramref name="defaultValue"/> when the table or the key is missing. The first argument
        /// names the product assembly the strings belong to, which is this one.
        /// </summary>
        public static string GetString(string assemblyKey, string tableName, string key, string defaultValue, CultureInfo culture = null)
        {
            foreach (var prefix in new[] { "C1.WPF.GanttView.Resources.", "C1.WPF.GanttView.Localization." })
            {
                var name = prefix + tableName;
                var manager = _managers.GetOrAdd(name, n => new ResourceManager(n, typeof(C1Localizer).Assembly));
                if (manager == null)
                    continue;
                try
                {
                    var value = manager.GetString(key, culture);
                    if (value != null)
                        return value;
                }
                catch (MissingManifestResourceException)
                {
                    _managers[name] = null;
                }
            }
            return defaultValue;
        }
    }

    /// <summary>
    /// A property category whose name is looked up in the DesignStrings table.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class C1CategoryAttribute : System.ComponentModel.CategoryAttribute
    {
        public C1CategoryAttribute(string categoryName)
            : base(categoryName)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return C1Localizer.GetString("C1.WPF.GanttView.4", "DesignStrings", value, value);
        }
    }

    /// <summary>
    /// A property description looked up by key in the DesignStrings table.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class C1DescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        public C1DescriptionAttribute(string key, string description)
            : base(C1Localizer.GetString("C1.WPF.GanttView.4", "DesignStrings", key, description))
        {
        }
    }
}
