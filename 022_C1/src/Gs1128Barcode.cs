using System;
using System.Collections.Generic;
using System.Text;

internal class Gs1128Barcode : CompositeBarcodeBase
{
    /// <summary>
    /// Static table of identifier prefixes, filled once by the static constructor. FindEntry scans
    /// it in insertion order, and the first prefix match wins.
    /// </summary>
    private static List<AiEntry> _entries;

    static Gs1128Barcode()
    {
        _entries = new List<AiEntry>();
        // MaxLength counts the prefix too. An entry with IsVariableLength true consumes exactly
        // MaxLength characters in ParsePlain, while false takes all remaining text.
        _entries.Add(new AiEntry("8001", 18, true));
        _entries.Add(new AiEntry("8002", 0, false));
        _entries.Add(new AiEntry("8003", 0, false));
        _entries.Add(new AiEntry("8004", 0, false));
        _entries.Add(new AiEntry("8005", 10, true));
        _entries.Add(new AiEntry("8100", 10, true));
        _entries.Add(new AiEntry("8101", 14, true));
        _entries.Add(new AiEntry("8102", 6, true));
        _entries.Add(new AiEntry("240", 0, false));
        _entries.Add(new AiEntry("250", 0, false));
        // Each call adds nine four-character prefixes, for example 3100 to 3108.
        AddDecimalEntries("310", 10, true);
        AddDecimalEntries("311", 10, true);
        AddDecimalEntries("312", 10, true);
        AddDecimalEntries("313", 10, true);
        AddDecimalEntries("314", 10, true);
        AddDecimalEntries("315", 10, true);
        AddDecimalEntries("316", 10, true);
        AddDecimalEntries("320", 10, true);
        AddDecimalEntries("321", 10, true);
        AddDecimalEntries("322", 10, true);
        AddDecimalEntries("323", 10, true);
        AddDecimalEntries("324", 10, true);
        AddDecimalEntries("325", 10, true);
        AddDecimalEntries("326", 10, true);
        AddDecimalEntries("327", 10, true);
        AddDecimalEntries("328", 10, true);
        AddDecimalEntries("329", 10, true);
        AddDecimalEntries("330", 10, true);
        AddDecimalEntries("331", 10, true);
        AddDecimalEntries("332", 10, true);
        AddDecimalEntries("333", 10, true);
        AddDecimalEntries("334", 10, true);
        AddDecimalEntries("335", 10, true);
        AddDecimalEntries("336", 10, true);
        AddDecimalEntries("340", 10, true);
        AddDecimalEntries("341", 10, true);
        AddDecimalEntries("342", 10, true);
        AddDecimalEntries("343", 10, true);
        AddDecimalEntries("344", 10, true);
        AddDecimalEntries("345", 10, true);
        AddDecimalEntries("346", 10, true);
        AddDecimalEntries("347", 10, true);
        AddDecimalEntries("348", 10, true);
        AddDecimalEntries("349", 10, true);
        AddDecimalEntries("350", 10, true);
        AddDecimalEntries("351", 10, true);
        AddDecimalEntries("352", 10, true);
        AddDecimalEntries("353", 10, true);
        AddDecimalEntries("354", 10, true);
        AddDecimalEntries("355", 10, true);
        AddDecimalEntries("356", 10, true);
        AddDecimalEntries("360", 10, true);
        AddDecimalEntries("361", 10, true);
        AddDecimalEntries("362", 10, true);
        AddDecimalEntries("363", 10, true);
        AddDecimalEntries("364", 10, true);
        AddDecimalEntries("365", 10, true);
        AddDecimalEntries("366", 10, true);
        AddDecimalEntries("367", 10, true);
        AddDecimalEntries("368", 10, true);
        AddDecimalEntries("369", 10, true);
        _entries.Add(new AiEntry("400", 0, false));
        _entries.Add(new AiEntry("410", 16, true));
        _entries.Add(new AiEntry("411", 16, true));
        _entries.Add(new AiEntry("412", 16, true));
        _entries.Add(new AiEntry("420", 0, false));
        _entries.Add(new AiEntry("421", 0, false));
        _entries.Add(new AiEntry("00", 20, true));
        _entries.Add(new AiEntry("01", 16, true));
        _entries.Add(new AiEntry("02", 16, true));
        _entries.Add(new AiEntry("03", 16, true));
        _entries.Add(new AiEntry("04", 18, true));
        _entries.Add(new AiEntry("11", 8, true));
        _entries.Add(new AiEntry("13", 8, true));
        _entries.Add(new AiEntry("15", 8, true));
        _entries.Add(new AiEntry("17", 8, true));
        _entries.Add(new AiEntry("20", 4, true));
        _entries.Add(new AiEntry("231", 4, true));
        _entries.Add(new AiEntry("232", 5, true));
        _entries.Add(new AiEntry("233", 6, true));
        _entries.Add(new AiEntry("234", 7, true));
        _entries.Add(new AiEntry("235", 8, true));
        _entries.Add(new AiEntry("236", 9, true));
        _entries.Add(new AiEntry("237", 10, true));
        _entries.Add(new AiEntry("238", 11, true));
        _entries.Add(new AiEntry("239", 12, true));
        _entries.Add(new AiEntry("10", 0, false));
        _entries.Add(new AiEntry("21", 8, true));
        _entries.Add(new AiEntry("22", 0, false));
        _entries.Add(new AiEntry("30", 0, false));
        _entries.Add(new AiEntry("37", 0, false));
        _entries.Add(new AiEntry("90", 0, false));
        _entries.Add(new AiEntry("91", 0, false));
        _entries.Add(new AiEntry("92", 0, false));
        _entries.Add(new AiEntry("93", 0, false));
        _entries.Add(new AiEntry("94", 0, false));
        _entries.Add(new AiEntry("95", 0, false));
        _entries.Add(new AiEntry("96", 0, false));
        _entries.Add(new AiEntry("97", 0, false));
        _entries.Add(new AiEntry("98", 0, false));
        _entries.Add(new AiEntry("99", 0, false));
    }

    public Gs1128Barcode(TextStyle style)
        : base(style)
    {
    }

    private static void AddDecimalEntries(string prefix, int maxLength, bool isVariableLength)
    {
        // Suffixes run from 0 to 8 only, so a prefix ending in 9 is not added.
        for (int i = 0; i < 9; i++)
        {
            string entryPrefix = string.Format("{0}{1}", prefix, i);
            _entries.Add(new AiEntry(entryPrefix, maxLength, isVariableLength));
        }
    }

    /// <summary>
    /// Linear search that returns null when no prefix matches, including for an empty string.
    /// </summary>
    private static AiEntry FindEntry(string text)
    {
        foreach (AiEntry entry in _entries)
        {
            if (text.StartsWith(entry.Prefix))
            {
                return entry;
            }
        }
        return null;
    }

    private string ParseBracketed(string text)
    {
        if (text[0] != '(')
        {
            return null;
        }

        StringBuilder sb = new StringBuilder();
        sb.Append('\u00CA');
        bool closed = false;

        for (int i = 1; i < text.Length; i++)
        {
            switch (text[i])
            {
                case '(':
                    if (!closed)
                    {
                        return null;
                    }
                    closed = false;
                    sb.Append('\u00CA');
                    continue;
                case ')':
                    if (closed)
                    {
                        return null;
                    }
                    closed = true;
                    continue;
            }
            sb.Append(text[i]);
        }
        return sb.ToString();
    }

    private string ParseSeparated(string text)
    {
        // Because 'f' also splits, a lowercase f in the data ends a part too. A leading separator
        // yields an empty first part, which FindEntry misses and which appends nothing.
        string[] parts = text.Split(new char[] { '\u00CA', 'f' });
        StringBuilder sb = new StringBuilder();

        foreach (string part in parts)
        {
            AiEntry entry = FindEntry(part);
            if (entry == null)
            {
                sb.Append(part);
            }
            else
            {
                // A part with a known prefix is bracketed, so "0112345" becomes "(01)12345";
                // unknown parts are appended unchanged.
                sb.Append(string.Format("({0}){1}", entry.Prefix, part.Substring(entry.Prefix.Length)));
            }
        }
        return sb.ToString();
    }

    private void ParsePlain(string text, out string humanReadable, out string encoded)
    {
        StringBuilder readable = new StringBuilder();
        StringBuilder data = new StringBuilder();

        while (text.Length > 0)
        {
            AiEntry entry = FindEntry(text);
            if (entry == null)
            {
                // With an unknown prefix the remainder is kept whole, without brackets in the
                // readable form.
                readable.Append(text);
                data.Append('\u00CA');
                data.Append(text);
                break;
            }

            if (entry.IsVariableLength)
            {
                // When fewer characters remain than MaxLength, the remainder forms the last
                // element.
                if (entry.MaxLength > text.Length)
                {
                    readable.Append(string.Format("({0}){1}", entry.Prefix, text.Substring(entry.Prefix.Length)));
                    data.Append('\u00CA');
                    data.Append(text);
                    break;
                }

                readable.Append(string.Format("({0}){1}", entry.Prefix, text.Substring(entry.Prefix.Length, entry.MaxLength - entry.Prefix.Length)));
                data.Append('\u00CA');
                data.Append(text.Substring(0, entry.MaxLength));
                text = text.Substring(entry.MaxLength);
            }
            else
            {
                readable.Append(string.Format("({0}){1}", entry.Prefix, text.Substring(entry.Prefix.Length)));
                data.Append('\u00CA');
                data.Append(text);
                break;
            }
        }

        humanReadable = readable.ToString();
        encoded = data.ToString();
    }

    /// <summary>
    /// Brackets take priority over separators. The result counts as success only when the derived
    /// output is non-empty; the plain path always succeeds.
    /// </summary>
    private bool TryParse(string text, out string humanReadable, out string encoded)
    {
        if (text.IndexOfAny(new char[] { '(', ')' }) != -1)
        {
            // The input is already in readable form, so only the encoded form is derived.
            humanReadable = text;
            encoded = ParseBracketed(text);
            return !string.IsNullOrEmpty(encoded);
        }

        if (text.IndexOfAny(new char[] { '\u00CA', 'f' }) != -1)
        {
            encoded = text;
            humanReadable = ParseSeparated(text);
            return !string.IsNullOrEmpty(humanReadable);
        }

        ParsePlain(text, out humanReadable, out encoded);
        return true;
    }

    protected internal override BarcodeSettings CreateSettings()
    {
        return new Gs1Settings();
    }

    protected override string GetHumanReadable(string text)
    {
        string humanReadable, encoded;
        if (TryParse(text, out humanReadable, out encoded))
        {
            return humanReadable;
        }
        return null;
    }

    protected override string GetEncodedData(string text)
    {
        string humanReadable, encoded;
        if (TryParse(text, out humanReadable, out encoded))
        {
            return encoded;
        }
        return null;
    }

    /// <summary>
    /// The cast throws InvalidCastException unless the style is a Gs1Settings, such as the one
    /// CreateSettings returns.
    /// </summary>
    public Gs1Settings Settings
    {
        get { return (Gs1Settings)base.Style; }
    }

    /// <summary>
    /// One table row: the identifier prefix, the total length including the prefix, and the flag
    /// that selects fixed-length consumption in ParsePlain.
    /// </summary>
    private class AiEntry
    {
        public string Prefix;
        public int MaxLength;
        public bool IsVariableLength;

        public AiEntry(string prefix, int maxLength, bool isVariableLength)
        {
            Prefix = prefix;
            MaxLength = maxLength;
            IsVariableLength = isVariableLength;
        }
    }
}
