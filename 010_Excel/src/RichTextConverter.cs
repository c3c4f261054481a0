/*
 * Converts a rich string between its plain form (PlainText plus Formatting, which maps a character
 * position to a font index) and RTF text. The getter walks PlainText, emitting a \fN switch where
 * a run starts and escaping each character; the setter parses RTF control words back into both
 * properties, replacing what they held.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using C1.WPF.Excel;

/// <summary>
/// Converts between a BIFF8 rich string (plain text plus formatting runs: first character
/// position and font index) and the RTF text a cell holds, where each run starts with \fN naming
/// the book's font N.
/// </summary>
internal class RichTextConverter
{
	private C1XLBook _book;

	internal RichTextConverter(C1XLBook book)
	{
		_book = book;
		Formatting = new Dictionary<int, int>();
		PlainText = string.Empty;
	}

	/// <summary>
	/// Formatting runs: position of the run's first character, font index.
	/// </summary>
	internal Dictionary<int, int> Formatting { get; set; }

	internal string PlainText { get; set; }

	internal string RtfText
	{
		get
		{
			StringBuilder sb = new StringBuilder("{\\rtf1\\ansi ");
			string text = PlainText;
			for (int i = 0; i < text.Length; i++)
			{
				int font;
				// A run whose position is at or past the end of the text is never written.
				if (Formatting.TryGetValue(i, out font))
					sb.Append("\\f").Append(font.ToString(CultureInfo.InvariantCulture)).Append(' ');
				char ch = text[i];
				if (ch == '\\' || ch == '{' || ch == '}')
					sb.Append('\\').Append(ch);
				else if (ch == '\n')
					sb.Append("\\par ");
				else if (ch > 127)
					sb.Append("\\u").Append(((int)(short)ch).ToString(CultureInfo.InvariantCulture)).Append('?');
				else
					sb.Append(ch);
			}
			sb.Append('}');
			return sb.ToString();
		}
		set
		{
			Formatting = new Dictionary<int, int>();
			StringBuilder text = new StringBuilder();
			string rtf = value;
			int i = 0;
			while (i < rtf.Length)
			{
				char ch = rtf[i++];
				// Braces and raw line breaks are skipped, so group nesting is not kept.
				if (ch == '{' || ch == '}' || ch == '\r' || ch == '\n')
					continue;
				if (ch != '\\')
				{
					text.Append(ch);
					continue;
				}
				if (i >= rtf.Length)
					break;
				ch = rtf[i];
				if (ch == '\\' || ch == '{' || ch == '}')
				{
					text.Append(ch);
					i++;
					continue;
				}
				if (ch == '\'')
				{
					// Two hex digits after \' give one character code.
					text.Append((char)int.Parse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					i += 3;
					continue;
				}
				int start = i;
				while (i < rtf.Length && char.IsLetter(rtf[i]))
					i++;
				string word = rtf.Substring(start, i - start);
				int numStart = i;
				if (i < rtf.Length && rtf[i] == '-')
					i++;
				while (i < rtf.Length && char.IsDigit(rtf[i]))
					i++;
				// For "\f2 x" the word is f, the argument 2, and one delimiting space is consumed;
				// the font entry is keyed by the current text length, so the run starts at x.
				int arg = i > numStart ? int.Parse(rtf.Substring(numStart, i - numStart), CultureInfo.InvariantCulture) : 0;
				if (i < rtf.Length && rtf[i] == ' ')
					i++;
				if (word == "f")
					Formatting[text.Length] = arg;
				else if (word == "par" || word == "line")
					text.Append('\n');
				else if (word == "u")
				{
					text.Append((char)(short)arg);
					if (i < rtf.Length && rtf[i] == '?')
						i++;
				}
			}
			PlainText = text.ToString();
		}
	}
}
