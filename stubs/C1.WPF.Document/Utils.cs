// Stand-in for the document engine's helper functions (C1.WPF.Document.Utils): value tests and conversions,
// C1Report-style formatting (handed on to the Visual Basic runtime's Format), flags, reflection lookups and
// stream helpers. Only the called members.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace C1.WPF.Document
{
    /// <summary>
    /// Helper functions of the document engine.
    /// </summary>
    public static class Utils
    {
        public static readonly Size ZeroSize = new Size(0, 0);
        public static readonly Rect ZeroRect = new Rect(0, 0, 0, 0);

        /// <summary>Gets whether a value is null or DBNull.</summary>
        public static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        /// <summary>Gets whether a value is null, DBNull or an empty string.</summary>
        public static bool IsEmpty(object value)
        {
            return IsNull(value) || (value is string && ((string)value).Length == 0);
        }

        /// <summary>Gets whether a value is of a numeric type.</summary>
        public static bool IsNumber(object value)
        {
            return value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }

        /// <summary>Converts a value of a numeric type to a double.</summary>
        public static double AsNumber(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Converts a value of a numeric type, or a number's text, to a double.</summary>
        public static bool TryAsNumber(object value, out double result)
        {
            if (IsNumber(value))
            {
                result = AsNumber(value);
                return true;
            }
            string s = value as string;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Converts a number, a boolean (True is -1), a date or a number's text in <paramref name="culture"/> to a
        /// double. A value that converts to no number gives false, or throws when <paramref name="throwOnError"/>.
        /// </summary>
        public static bool TryCastNumber(object value, CultureInfo culture, bool throwOnError, out double result)
        {
            result = 0;
            if (IsNumber(value))
            {
                result = AsNumber(value);
                return true;
            }
            if (value is bool)
            {
                result = (bool)value ? -1 : 0;
                return true;
            }
            if (value is DateTime)
            {
                result = ((DateTime)value).ToOADate();
                return true;
            }
            if (value is char)
            {
                result = (char)value;
                return true;
            }
            string s = value as string;
            if (s != null && double.TryParse(s, NumberStyles.Any, culture ?? CultureInfo.CurrentCulture, out result))
            {
                return true;
            }
            if (throwOnError && !IsNull(value))
            {
                throw new InvalidCastException(ValueToString(value));
            }
            return false;
        }

        /// <summary>Converts a value to a double in <paramref name="culture"/>; false when it is no number.</summary>
        public static bool TryObjectAsDouble(object value, CultureInfo culture, out double result)
        {
            return TryCastNumber(value, culture, false, out result);
        }

        /// <summary>Gets whether two doubles are equal, NaN being equal to NaN.</summary>
        public static bool AreDoublesSame(double a, double b)
        {
            return a == b || (double.IsNaN(a) && double.IsNaN(b));
        }

        /// <summary>Gets whether two values are equal, null being equal to null.</summary>
        public static bool AreObjectsEqual(object a, object b)
        {
            return a == null ? b == null : a.Equals(b);
        }

        /// <summary>Compares parts of two strings, optionally ignoring case.</summary>
        public static int Compare(string a, int indexA, string b, int indexB, int length, bool ignoreCase)
        {
            return string.Compare(a, indexA, b, indexB, length, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>Gets a short text of a value for a message.</summary>
        public static string ValueToString(object value)
        {
            return IsNull(value) ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats a value with a format string: a named format ("Currency", "Short Date", "Yes/No", ...) or a
        /// custom one, in <paramref name="culture"/>. Without a format the value's own text is used.
        /// </summary>
        public static string FormatValueC1Report(string format, CultureInfo culture, object value)
        {
            if (IsNull(value))
            {
                return string.Empty;
            }
            Thread thread = Thread.CurrentThread;
            CultureInfo saved = thread.CurrentCulture;
            try
            {
                if (culture != null)
                {
                    thread.CurrentCulture = culture;
                }
                if (string.IsNullOrEmpty(format))
                {
                    return Convert.ToString(value, thread.CurrentCulture);
                }
                return Microsoft.VisualBasic.Strings.Format(value, format);
            }
            finally
            {
                thread.CurrentCulture = saved;
            }
        }

        public static bool GetFlag(int flags, int mask)
        {
            return (flags & mask) != 0;
        }

        public static void SetFlag(ref int flags, int mask, bool value)
        {
            flags = value ? flags | mask : flags & ~mask;
        }

        public static bool IsEnum(Type type) { return type.IsEnum; }
        public static bool IsValueType(Type type) { return type.IsValueType; }

        public static Type GetInterface(Type type, string name, bool ignoreCase)
        {
            return type.GetInterface(name, ignoreCase);
        }

        /// <summary>Finds a method by name and argument types, or null.</summary>
        public static MethodInfo GetMethod(Type type, string name, BindingFlags flags, Type[] argTypes)
        {
            try
            {
                return argTypes == null ? type.GetMethod(name, flags) : type.GetMethod(name, flags, null, argTypes, null);
            }
            catch (AmbiguousMatchException)
            {
                return null;
            }
        }

        /// <summary>Finds a property by name, type and index types, or null.</summary>
        public static PropertyInfo GetProperty(Type type, string name, BindingFlags flags, Type returnType, Type[] indexTypes)
        {
            try
            {
                return indexTypes == null ? type.GetProperty(name, flags) : type.GetProperty(name, flags, null, returnType, indexTypes, null);
            }
            catch (AmbiguousMatchException)
            {
                return null;
            }
        }

        public static void CopyStream(Stream source, Stream target)
        {
            source.CopyTo(target);
        }

        /// <summary>Loads an image embedded in an assembly, or null when there is none of that name.</summary>
        public static C1ImageHelper GetImageEmbeddedResource(Assembly assembly, string name)
        {
            using (Stream s = assembly.GetManifestResourceStream(name))
            {
                return s == null ? null : C1ImageHelper.FromStream(s);
            }
        }

        /// <summary>Writes an image to a stream in a format.</summary>
        public static void WriteImageToStream(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format, Stream stream)
        {
            image.Save(stream, format);
        }
    }
}
