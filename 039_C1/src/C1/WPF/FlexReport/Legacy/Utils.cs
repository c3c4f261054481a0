/*
 * Reads typed settings from legacy report XML. Each Read method looks up a named child node and
 * returns the supplied default when the node is absent or its text does not parse. Numbers parse
 * with invariant culture and NumberStyles.Any. Booleans and enums try an integer first, then fall
 * back to names. Colors go through TryReadColor, which tries an OLE integer before a string
 * conversion. ReadFont and ReadAutoHeight combine several child reads into one result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using Font = C1.WPF.Document.Util.Font;
using FontStyle = C1.WPF.Document.Util.FontStyle;
using Color = System.Windows.Media.Color;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport.Legacy
{
	public static class Utils
	{
		static ColorConverter _colorConverter = new ColorConverter();

		public static string ReadString(XmlNodeWrapperBase node, string name, string defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			return n.GetInnerText();
		}

		public static PictureHolder ReadPictureHolder(XmlNodeWrapperBase node, string name, C1FlexReport report, PictureHolder defValue)
		{
			// The lookup uses the fixed "Picture" child. With base64 encoding, bad data returns
			// null rather than defValue; any other text is resolved against the report's base
			// path.
			var n = node.SelectSingleNode("Picture");
			if (n == null)
				return defValue;
			if (n.GetAttr("encoding") == "base64" && !string.IsNullOrEmpty(n.GetInnerText()))
			{
				try
				{
					return PictureHolder.FromObject(Convert.FromBase64String(n.GetInnerText()), null);
				}
				catch
				{
					return null;
				}
			}
			else
			{
				return PictureHolder.FromObject(n.GetInnerText(), C1FlexReport.GetActualBasePath(report));
			}
		}

		public static T ReadEnum<T> (XmlNodeWrapperBase node, string name, T defValue) where T: struct
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			string val = n.GetInnerText();
			int intval;
			// The integer path wins, so "2" yields the member with value 2. Enum.ToObject also
			// accepts numbers that no member defines. Otherwise names match case-insensitively.
			if (int.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out intval))
				return (T)Enum.ToObject(typeof(T), intval);
			T enumval;
			if (Enum.TryParse(val, true, out enumval))
				return enumval;
			return defValue;
		}

		public static object ReadTag(XmlNodeWrapperBase node, string name, object defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			return n.GetInnerText();
		}

		public static bool ReadBool(XmlNodeWrapperBase node, string name, bool defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			string val = n.GetInnerText();
			int intval;
			// Any nonzero integer is true: "-1" and "1" both give true and "0" gives false. Text
			// such as "True" or "false" goes through bool.TryParse.
			if (int.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out intval))
				return intval != 0;
			bool boolval;
			if (bool.TryParse(val, out boolval))
				return boolval;
			return defValue;
		}

		public static bool? ReadNullableBool(XmlNodeWrapperBase node, string name, bool? defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			string val = n.GetInnerText();
			int intval;
			if (int.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out intval))
				return (intval != 0);
			bool boolval;
			if (bool.TryParse(val, out boolval))
				return boolval;
			return defValue;
		}

		public static void ReadFlag(ref int flags, int mask, XmlNodeWrapperBase node, string name, bool defValue)
		{
			bool val = ReadBool(node, name, defValue);
			// Sets or clears the mask bits in flags according to the parsed value. Other bits are
			// left as they were.
			Document.Utils.SetFlag(ref flags, mask, val);
		}

		public static double ReadDouble(XmlNodeWrapperBase node, string name, double defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			double val;
			if (!double.TryParse(n.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				return defValue;
			return val;
		}

		public static float ReadFloat(XmlNodeWrapperBase node, string name, float defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			float val;
			if (!float.TryParse(n.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				return defValue;
			return val;
		}

		public static int ReadInt(XmlNodeWrapperBase node, string name, int defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			int val;
			if (!int.TryParse(n.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				return defValue;
			return val;
		}

		public static byte ReadByte(XmlNodeWrapperBase node, string name, byte defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			byte val;
			// Text outside 0 to 255 fails the parse and yields defValue.
			if (!byte.TryParse(n.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				return defValue;
			return val;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static bool TryReadColor(string s, out Color value)
		{
			// first try as int (VBA color)
			int icolor;
			if (int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out icolor))
			{
				// OLE colors store red in the low byte, so "255" becomes pure red.
				var c = ColorTranslator.FromOle(icolor);
				value = Color.FromArgb(c.A, c.R, c.G, c.B);
				return true;
			}

			// string conversions are faster than ARGB ones...
			// next: font maybe # or #aarrggbb VB color string or a color name
			try
			{
				// Color names and "#RRGGBB" or "#AARRGGBB" strings are handled here. A failed
				// conversion throws, which is caught so the method can fall through to Transparent
				// and false.
				var c = (System.Drawing.Color)_colorConverter.ConvertFromString(s);
				value = Color.FromArgb(c.A, c.R, c.G, c.B);
				return true;
			}
			catch
			{ }

			value = C1.WPF.Document.C1Colors.Transparent;
			return false;
		}

		public static Color ReadColor(XmlNodeWrapperBase node, string name, Color defValue)
		{
			var n = node.SelectSingleNode(name);
			if (n == null)
				return defValue;
			Color color;
			if (!TryReadColor(n.GetInnerText(), out color))
				return defValue;
			return color;
		}

		public static AutoSizeBehavior ReadAutoHeight(XmlNodeWrapperBase node, AutoSizeBehavior defValue)
		{
			// Each bit of defValue serves only as the default for its own element. The result
			// contains nothing but CanGrow and CanShrink. For example, a default of CanGrow with
			// CanShrink set to "1" and no CanGrow element gives CanGrow | CanShrink.
			bool grow = ReadBool(node, "CanGrow", (defValue & AutoSizeBehavior.CanGrow) != 0),
				 shrink = ReadBool(node, "CanShrink", (defValue & AutoSizeBehavior.CanShrink) != 0);
			return (grow ? AutoSizeBehavior.CanGrow : 0) | (shrink ? AutoSizeBehavior.CanShrink : 0);
		}

		public static void ReadFont(FontHolder fontHolder, XmlNodeWrapperBase node, string name)
		{
			var item = node.SelectSingleNode(name);
			if (item == null)
				return;
			var fontName = ReadString(item, "Name", null);
			if (string.IsNullOrEmpty(fontName))
				return;
			// The -1 default makes a missing or unparsable size fail the check below. The holder
			// is left untouched unless both name and size are valid.
			var size = ReadFloat(item, "Size", -1);
			if (size <= 0)
				return;

			var style = (FontStyle)0;
			if (ReadBool(item, "Bold", false))
				style |= FontStyle.Bold;
			if (ReadBool(item, "Italic", false))
				style |= FontStyle.Italic;
			if (ReadBool(item, "Underline", false))
				style |= FontStyle.Underline;
			if (ReadBool(item, "Strikethrough", false))
				style |= FontStyle.Strikethrough;
			fontHolder.CurrentFont = new Font(fontName, size, style);
		}

		public static string Unquote(string s)
		{
			// Strips one matching pair of double quotes, single quotes or # marks. For example,
			// "'abc'" becomes "abc", a lone quote stays as it is, and mixed delimiters are kept.
			if (s != null && s.Length >= 2
				&& ((s.StartsWith("\"") && s.EndsWith("\"")) || (s.StartsWith("'") && s.EndsWith("'")) || (s.StartsWith("#") && s.EndsWith("#"))))
			{
				return s.Substring(1, s.Length - 2);
			}
			return s;
		}
	}
}
