// Stand-in for the shared controls library's template-part check (C1.WPF.ApplyTemplateHelper), holding only what
// the controls' GetTemplateChild helpers call (016 C1Tag, 017 C1MapTilesLayer, 018 media player): it appends a
// note on each missing required part or part of the wrong type to the caller's error string.
using System;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// Checks the parts and resources that a control's template supplies.
    /// </summary>
    public static class ApplyTemplateHelper
    {
        /// <summary>
        /// Appends to <paramref name="errorString"/> when <paramref name="element"/> is missing and
        /// <paramref name="required"/>, or when it is present but not of type <paramref name="type"/>.
        /// </summary>
        public static void VerifyTemplateChild(Type type, string partKind, string name, object element, bool required, ref string errorString)
        {
            string error = null;
            if (element == null)
            {
                if (required)
                    error = string.Format(CultureInfo.InvariantCulture, "Missing {0} '{1}' of type {2}.", partKind, name, type.Name);
            }
            else if (!type.IsInstanceOfType(element))
            {
                error = string.Format(CultureInfo.InvariantCulture, "The {0} '{1}' is {2}, not {3}.", partKind, name, element.GetType().Name, type.Name);
            }
            if (error != null)
                errorString = string.IsNullOrEmpty(errorString) ? error : errorString + "\n" + error;
        }
    }
}
