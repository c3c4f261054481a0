/*
 * Two internal attributes that pass a localization key, a category name or fallback text on to the
 * C1.Win.Localization base attributes. Each one also passes typeof(DesignStrings), which ties the
 * lookup to that type.
 */
using System;

#pragma warning disable 1591

namespace C1.C1Preview.Localization
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
    {
        public C1DescriptionAttribute(string key, string description)
            : base(typeof(DesignStrings), key, description)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
    {
        /// <summary>
        /// Category given by name only; the overload below also takes an explicit key.
        /// </summary>
        public C1CategoryAttribute(string categoryName)
            : base(typeof(DesignStrings), categoryName)
        {
        }

        public C1CategoryAttribute(string key, string categoryName)
            : base(typeof(DesignStrings), key, categoryName)
        {
        }
    }
}
