// The string table of the pivot UI (its .resx sits beside this file): each property looks up the string of its name.
using System.Globalization;
using System.Resources;

namespace C1.WPF.Olap.Resources
{
    /// <summary>
    /// Looks up the localized strings of the pivot UI.
    /// </summary>
    internal static class Resources
    {
        static ResourceManager _resourceManager;

        /// <summary>Gets the resource manager of the string table.</summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("C1.WPF.Olap.Resources.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        /// <summary>Gets or sets the culture the strings are looked up for.</summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>Looks up a localized string similar to (none)|Equals|Does not equal|Is greater than|Is greater than or equal to|Is less than|Is less than or equal to|Begins with|Ends with|Contains|Does not contain.</summary>
        internal static string Conditions
        {
            get { return ResourceManager.GetString("Conditions", Culture); }
        }

        /// <summary>Looks up a localized string similar to Custom Filter.</summary>
        internal static string CustomFilter
        {
            get { return ResourceManager.GetString("CustomFilter", Culture); }
        }

        /// <summary>Looks up a localized string similar to d|D|f|F|g|G|M|Y|t|T|Custom.</summary>
        internal static string DateFormats
        {
            get { return ResourceManager.GetString("DateFormats", Culture); }
        }

        /// <summary>Looks up a localized string similar to Detail View:.</summary>
        internal static string DetailView
        {
            get { return ResourceManager.GetString("DetailView", Culture); }
        }

        /// <summary>Looks up a localized string similar to Field Settings: {0}.</summary>
        internal static string FieldSettingsParam
        {
            get { return ResourceManager.GetString("FieldSettingsParam", Culture); }
        }

        /// <summary>Looks up a localized string similar to Number Filters|Date Filters|Text Filters.</summary>
        internal static string FilterTypes
        {
            get { return ResourceManager.GetString("FilterTypes", Culture); }
        }

        /// <summary>Looks up a localized string similar to Invalid format.</summary>
        internal static string InvalidFormat
        {
            get { return ResourceManager.GetString("InvalidFormat", Culture); }
        }

        /// <summary>Looks up a localized string similar to items.</summary>
        internal static string Items
        {
            get { return ResourceManager.GetString("Items", Culture); }
        }

        /// <summary>Looks up a localized string similar to (none).</summary>
        internal static string None
        {
            get { return ResourceManager.GetString("None", Culture); }
        }

        /// <summary>Looks up a localized string similar to Number|Currency|Percentage|Scientific|Custom.</summary>
        internal static string NumberFormats
        {
            get { return ResourceManager.GetString("NumberFormats", Culture); }
        }

        /// <summary>Looks up a localized string similar to Report Options.</summary>
        internal static string ReportOptions
        {
            get { return ResourceManager.GetString("ReportOptions", Culture); }
        }

        /// <summary>Looks up a localized string similar to None|Absolute value|Percentage.</summary>
        internal static string StyleConditions
        {
            get { return ResourceManager.GetString("StyleConditions", Culture); }
        }

        /// <summary>Looks up a localized string similar to Subtotal.</summary>
        internal static string Subtotal
        {
            get { return ResourceManager.GetString("Subtotal", Culture); }
        }

        /// <summary>Looks up a localized string similar to Sum|Count|Average|Maximum|Minimum|First|Last|Variance|Variance (population)|Std deviation|Std deviation (population).</summary>
        internal static string SubtotalFuncs
        {
            get { return ResourceManager.GetString("SubtotalFuncs", Culture); }
        }

        /// <summary>Looks up a localized string similar to Total.</summary>
        internal static string Total
        {
            get { return ResourceManager.GetString("Total", Culture); }
        }
    }
}
