/*
 * Returns the encoding for the current culture's ANSI code page, falling back to ASCII if that
 * encoding cannot be obtained.
 */
using System.Text;
using System.Globalization;

class EncodingProvider
{
	internal static Encoding AnsiEncoding
	{
		get
		{
			try
			{
				return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
			}
			catch
			{
				return Encoding.ASCII;
			}
		}
	}
}
