/*
 * Static helpers for WPF UI code and XML reading: reflection over a type's public static fields, a
 * type-code mapping that reports enums as strings and unwraps nullables, a visual-tree search for
 * the nearest ancestor of a given type, two shared semi-transparent brushes, and typed attribute
 * readers that return a caller-supplied default when the attribute is absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml;

static class UiHelpers
{
	/// <summary>
	/// For an enum type the public static fields are its members, so this returns each enum value
	/// boxed as object.
	/// </summary>
	public static List<object> GetStaticFieldValues(Type enumType)
	{
		var list = new List<object>();

		foreach (var fi in enumType.GetFields(BindingFlags.Static | BindingFlags.Public))
			list.Add(fi.GetValue(null));

		return list;
	}

	public static TypeCode GetUnderlyingTypeCode(Type t)
	{
		// Enums are reported as String so callers handle them as named text rather than numbers.
		if (t.BaseType == typeof(Enum))
			return TypeCode.String;

		if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
			t = Nullable.GetUnderlyingType(t);

		return Type.GetTypeCode(t);
	}

	public static T FindAncestor<T>(FrameworkElement ele) where T : FrameworkElement
	{
		// The starting element itself is tested first, so it is returned if it is already a T; the
		// walk ends with null at the root or at a parent that is not a FrameworkElement.
		while (ele != null)
		{
			var eleT = ele as T;
			if (eleT != null)
				return eleT;
			ele = VisualTreeHelper.GetParent(ele) as FrameworkElement;
		}
		return null;
	}

	public static Brush NeutralBrush
	{
		get
		{
			return _greyBrush;
		}
	}

	public static Brush ErrorBrush
	{
		get
		{
			return _redBrush;
		}
	}

	/// <summary>
	/// Alpha 80 of 255 gives a faint grey, alpha 200 a mostly opaque red; each brush is one
	/// instance shared by every caller.
	/// </summary>
	static Brush _greyBrush = new SolidColorBrush(Color.FromArgb(80, 80, 80, 80));
	static Brush _redBrush = new SolidColorBrush(Color.FromArgb(200, 255, 80, 80));
}

static class XmlAttributeReader
{
	internal static string GetStringAttribute(XmlReader reader, string attrName, string defVal)
	{
		var aStr = reader.GetAttribute(attrName);
		if (aStr == null)
			return defVal;
		return aStr;
	}

	internal static bool GetBoolAttribute(XmlReader reader, string attrName, bool defVal)
	{
		var aStr = reader.GetAttribute(attrName);
		if (aStr != null)
			bool.TryParse(aStr, out defVal);
		return defVal;
	}

	internal static int GetIntAttribute(XmlReader reader, string attrName, int defVal)
	{
		var aStr = reader.GetAttribute(attrName);
		if (aStr != null)
			Int32.TryParse(aStr, out defVal);
		return defVal;
	}

	internal static float GetFloatAttribute(XmlReader reader, string attrName, float defVal)
	{
		var aStr = reader.GetAttribute(attrName);
		if (aStr != null)
			float.TryParse(aStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out defVal);
		return defVal;
	}

	internal static object GetEnumAttribute(XmlReader reader, string attrName, object defVal)
	{
		var aStr = reader.GetAttribute(attrName);
		if (aStr != null)
		{
			try
			{
				// The runtime type of defVal selects the enum, so defVal must not be null;
				// matching ignores case, and any parse error falls through to return defVal.
				return Enum.Parse(defVal.GetType(), aStr, true);
			}
			catch
			{
			}
		}
		return defVal;
	}

}
