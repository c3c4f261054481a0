/*
 * Builds a lookup from numeric format id to format string once, caches it in a static field and
 * returns that same dictionary on every later call. Only id 14 comes from the environment: it is
 * the current UI culture's short date pattern at the time of the first call, so later culture
 * changes never reach the cached table.
 */
using System.Collections;
using System.Collections.Generic;

internal class BuiltInNumberFormats
{
    internal static IDictionary GetBuiltInNumberFormats()
    {
        if (_defaultBuildInNumberFormat == null)
        {
			var ci = System.Globalization.CultureInfo.CurrentUICulture;
			// A specific culture uses its own date format. A neutral culture uses its parent's, or
			// the invariant culture's when it has no parent.
			var lfmt = ci.IsNeutralCulture
				? (ci.Parent != null ? ci.Parent.DateTimeFormat : System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat)
				: ci.DateTimeFormat;
            // Keys are short, so a lookup through the non-generic IDictionary must pass a boxed
            // short; an int key finds nothing. Ids are not contiguous (23–29, 34–36 and 50–54 are
            // absent), and id 0 maps to an empty string.
            _defaultBuildInNumberFormat = new Dictionary<short, string>()
                {
                    {0, string.Empty},
                    {1, "0"},
                    {2, "0.00"},
                    {3, "#,##0"},
                    {4, "#,##0.00"},
                    {5, "\"$\"#,##0_);(\"$\"#,##0)"},
                    {6, "\"$\"#,##0_);[Red](\"$\"#,##0)"},
                    {7, "\"$\"#,##0.00_);(\"$\"#,##0.00)"},
                    {8, "\"$\"#,##0.00_);[Red](\"$\"#,##0.00)"},
                    {9, "0%"},
                    {10, "0.00%"},
                    {11, "0.00E+00"},
                    {12, "# ?/?"},
                    {13, "# ??/??"},
                    {14, lfmt.ShortDatePattern},
                    {15, "D-MMM-YY"},
                    {16, "D-MMM"},
                    {17, "MMM-YY"},
                    {18, "h:mm AM/PM"},
                    {19, "h:mm:ss AM/PM"},
                    {20, "H:mm"},
                    {21, "H:mm:ss"},
                    {22, "M/D/YY H:mm"},
                    {37, "_(#,##0_);(#,##0)"},
                    {38, "_(#,##0_);[Red](#,##0)"},
                    {39, "_(#,##0.00_);(#,##0.00)"},
                    {40, "_(#,##0.00_);[Red](#,##0.00)"},
                    {41, "_(\"$\"* #,##0_);_(\"$\"* (#,##0);_(\"$\"* \"-\"_);_(@_)"},
                    {42, "_(* #,##0_);_(* (#,##0);_(* \"-\"_);_(@_)"},
                    {43, "_(* #,##0.00_);_(* \\(#,##0.00\\);_(* \"-\"??_);_(@_)"},
                    {44, "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)"},
                    {45, "mm:ss"},
                    {46, "[h]:mm:ss"},
                    {47, "mm:ss.0"},
                    {48, "##0.0E+0"},
                    {49, "@"},
                    {30, "M/D/YY"},
                    {31, @"YYYY""年""M""月""D""日"""},
                    {32, @"hh""時""mm""分"";@"},
                    {33, @"hh""時""mm""分""ss""秒"";@"},
                    {55, @"YYYY""年""M""月"""},
                    {56, @"M""月""D""日"";@"},
                    {57, "ge.M.D;@"},
                    {58, @"ggge""年""M""月""D""日"";@"}
                };
        }

        return _defaultBuildInNumberFormat;
    }

    private static IDictionary _defaultBuildInNumberFormat;

    public BuiltInNumberFormats()
    {
    }
}
