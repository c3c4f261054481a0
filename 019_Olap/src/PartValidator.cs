using System;
using System.Globalization;

using C1.WPF;
using C1.WPF.Olap;

/// <summary>
/// A helper class for internal use only.
/// </summary>
internal static class PartValidator
{
	/// <summary>
	/// A helper method for internal use only.
	/// </summary>
	internal static void ValidatePart(Type targetType, string kind, string name, object value, bool required, ref string errMessage)
	{
		// A null part only adds an error when it is required; optional parts may be absent. Only
		// the null message starts with a newline.
		if (value == null)
		{
			if (required)
				errMessage += string.Format(CultureInfo.InvariantCulture, "\nThe {0} {1} is null!", kind, name);
		}
		else if (!targetType.IsInstanceOfType(value))
			errMessage += string.Format(CultureInfo.InvariantCulture, "The {0} {1} isn't an instance of {2}!", kind, name, targetType.Name);
	}
}
