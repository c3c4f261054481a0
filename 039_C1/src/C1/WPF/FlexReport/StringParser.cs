/*
 * Finds, replaces and brackets names in expression text while skipping quoted literals.
 * IndexOfIndent and ReplaceIdent share one token walk: a quote character skips to its matching
 * quote, an open bracket reads up to the close bracket as one bracketed name, and a letter or
 * underscore starts a bare identifier. Only a whole token of exactly the sought length can match.
 * Replace and IndexOf instead match raw substrings at any position outside quotes. A Params value
 * supplies the quote characters, the bracket characters and the case rule to each scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace C1.WPF.FlexReport
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class StringParser
    {
        /// <summary>
        /// Settings for the scanners below; IgnoreCase is handed to Document.Utils.Compare, and a
        /// null QuotesChar turns quote skipping off.
        /// </summary>
        public struct Params
        {
            public bool IgnoreCase;
            public char[] QuotesChar;
            public char IdentOpenBracket;
            public char IdentCloseBracket;

            public bool IsQuotes(char c)
            {
                if (QuotesChar == null)
                    return false;
                return QuotesChar.Contains(c);
            }

            /// <summary>
            /// Both presets treat single and double quotes as literal delimiters and [ ] as name
            /// brackets; they differ only in IgnoreCase.
            /// </summary>
            public static readonly Params DefaultIgnoreCase = new Params()
            {
                IgnoreCase = true,
                QuotesChar = new char[] { '\'', '\"' },
                IdentOpenBracket = '[',
                IdentCloseBracket = ']'
            };

            public static readonly Params Default = new Params()
            {
                IgnoreCase = false,
                QuotesChar = new char[] { '\'', '\"' },
                IdentOpenBracket = '[',
                IdentCloseBracket = ']'
            };
        }

        public static bool IsIdentStartChar(char c)	//first char cant be a digit
        {
            return c == '_' || Char.IsLetter(c);
        }

        public static bool IsIdentChar(char c)
        {
            return c == '_' || Char.IsLetterOrDigit(c);
        }

        /// <summary>
        /// Case-insensitive whole-identifier test, so "Total" is found in "sum(total)" but not in
        /// "Totals" or inside 'Total'.
        /// </summary>
        public static bool ContainsIdent(string s, string ident)
        {
            return IndexOfIndent(s, ident, Params.DefaultIgnoreCase) >= 0;
        }

        /// <summary>
        /// Returns the index of the first whole-token match, or -1 when s is null or empty, when
        /// nothing matches, or when an unclosed bracket is reached. For a bracketed match the index
        /// is that of the first character after the open bracket.
        /// </summary>
        public static int IndexOfIndent(string s, string ident, Params prms)
        {
            if (string.IsNullOrEmpty(s))
                return -1;

            for (int i = 0; i < s.Length; i++)
            {
                // Skips the quoted literal; the loop's own increment then steps past the closing
                // quote, and an unclosed quote runs to the end of s.
                if (prms.IsQuotes(s[i]))
                {
                    var q = s[i++];
                    while (i < s.Length && s[i] != q)
                        i++;
                }
                else if (s[i] == prms.IdentOpenBracket)
                {
                    var start = i;
                    while (i < s.Length && s[i] != prms.IdentCloseBracket)
                        i++;

                    // With no close bracket the rest of s belongs to the open name, so the search
                    // ends without a match.
                    if (i >= s.Length)
                        return -1;

                    // The text between the brackets must have exactly the length of ident and
                    // compare equal; for "[Unit Price]" start is the '[' index, i is the ']'
                    // index, and i - start - 1 is 10.
                    if ((i - start - 1) == ident.Length &&
                        Document.Utils.Compare(s, start + 1, ident, 0, ident.Length, prms.IgnoreCase) == 0)
                    {
                        return start + 1;
                    }
                }
                else if (IsIdentStartChar(s[i]))
                {
                    // Reads the longest run of letters, digits and underscores, so "ab" never
                    // matches inside "abc".
                    var start = i;
                    while (i < s.Length && IsIdentChar(s[i]))
                        i++;

                    if ((i - start) == ident.Length &&
                        Document.Utils.Compare(s, start, ident, 0, ident.Length, prms.IgnoreCase) == 0)
                        return start;
                }
            }

            return -1;
        }

        /// <summary>
        /// Rebuilds s with every whole-token occurrence of ident outside quotes replaced by newStr,
        /// and copies everything else unchanged. A bracketed match is replaced together with its
        /// brackets, so replacing "Old" by "New" turns "[Old]+Old" into "New+New".
        /// </summary>
        public static string ReplaceIdent(string s, string ident, string newStr, Params prms)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            var i = 0;
            var sb = new StringBuilder(s.Length);
            for (; i < s.Length; i++)
            {
                if (prms.IsQuotes(s[i]))
                {
                    var q = s[i];
                    sb.Append(s[i++]);
                    while (i < s.Length && s[i] != q)
                        sb.Append(s[i++]);
                    // The closing quote is written only if it exists; the loop increment then
                    // moves past it.
                    if (i < s.Length)
                        sb.Append(q);
                }
                else if (s[i] == prms.IdentOpenBracket)
                {
                    var start = i;
                    while (i < s.Length && s[i] != prms.IdentCloseBracket)
                        i++;

                    // Unclosed bracket: the remainder is copied as it is and scanning stops.
                    if (i >= s.Length)
                    {
                        sb.Append(s.Substring(start));
                        break;
                    }

                    if ((i - start - 1) == ident.Length &&
                        Document.Utils.Compare(s, start + 1, ident, 0, ident.Length, prms.IgnoreCase) == 0)
                    {
                        sb.Append(newStr);
                    }
                    else
                        sb.Append(s, start, i - start + 1);
                }
                else if (IsIdentStartChar(s[i]))
                {
                    var start = i;
                    while (i < s.Length && IsIdentChar(s[i]))
                        i++;

                    if ((i - start) == ident.Length &&
                        Document.Utils.Compare(s, start, ident, 0, ident.Length, prms.IgnoreCase) == 0)
                    {
                        sb.Append(newStr);
                    }
                    else
                        sb.Append(s, start, i - start);

                    // The character that ended the identifier is copied here because the loop
                    // increment skips over it.
                    if (i < s.Length)
                        sb.Append(s[i]);
                }
                else
                    sb.Append(s[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces every occurrence of oldStr outside quoted literals, even inside longer
        /// identifiers: with newStr "x", replacing "a" in "ab+'a'" gives "xb+'a'".
        /// </summary>
        public static string Replace(string s, string oldStr, string newStr, Params prms)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            var sb = new StringBuilder();
            char? q = null;
            int i = 0;
            while (i < s.Length)
            {
                // Inside a literal, characters are copied until the matching quote clears q; the
                // quote characters themselves are copied by the shared append at the bottom.
                if (q != null)
                {
                    if (s[i] == q)
                        q = null;
                }
                else if (prms.IsQuotes(s[i]))
                    q = s[i];
                else if (Document.Utils.Compare(s, i, oldStr, 0, oldStr.Length, prms.IgnoreCase) == 0)
                {
                    // The scan resumes right after oldStr, so inserted text is never matched
                    // again.
                    sb.Append(newStr);
                    i += oldStr.Length;
                    continue;
                }
                sb.Append(s[i++]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Uses the same quote tracking as Replace, but returns the first index outside quotes
        /// where str matches, or -1.
        /// </summary>
        public static int IndexOf(string s, string str, Params prms)
        {
            if (string.IsNullOrEmpty(s))
                return -1;

            char? q = null;
            for (int i = 0; i < s.Length; i++)
            {
                if (q != null)
                {
                    if (s[i] == q)
                        q = null;
                }
                else if (prms.IsQuotes(s[i]))
                    q = s[i];
                else if (Document.Utils.Compare(s, i, str, 0, str.Length, prms.IgnoreCase) == 0)
                    return i;
            }

            return -1;
        }

        //  " " " " "." "-" "$" "#" => [...]
        private static char[] _BracketOpenChars = new char[] { ' ', '.', '-', '$', '#' };
        //  "[" "]" "(" ")" "+" "*" "/" "," => (...)
        private static char[] _BracketInvalidChars = new char[] { '[', ']', '(', ')', '+', '*', '/', ',' };

        /// <summary>
        /// Wraps s in brackets only when it holds one of _BracketOpenChars and none of
        /// _BracketInvalidChars: "Order Date" becomes "[Order Date]", while "Name" and "a (b)" come
        /// back unchanged.
        /// </summary>
        public static string Bracket(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            if (s.IndexOfAny(_BracketOpenChars) < 0)
                return s;

            if (s.IndexOfAny(_BracketInvalidChars) > -1)
                return s;

            return '[' + s + ']';
        }

        public static bool IsBracket(string s)
        {
            return s != null && s.StartsWith("[") && s.EndsWith("]");
        }

        /// <summary>
        /// Strips one leading '[' and one trailing ']' only when both are present.
        /// </summary>
        public static string Unbracket(string s)
        {
            if (IsBracket(s))
                return s.Substring(1, s.Length - 2);
            return s;
        }

        /// <summary>
        /// Trims each dot-separated part, brackets it if needed and rejoins the parts with dots, so
        /// "dbo . Order Details" gives "dbo.[Order Details]".
        /// </summary>
        public static string BracketSqlObject(string s)
        {
            string[] ids = s.Split(new char[] { '.' });
            StringBuilder sb = new StringBuilder();
            foreach (string id in ids)
            {
                sb.Append(Bracket(id.Trim()));
                sb.Append('.');
            }
            // Drops the trailing dot; Split yields at least one part, so the builder is never
            // empty here.
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        /// <summary>
        /// Compares case-insensitively with the invariant culture; when only one side starts with
        /// '[', the other is passed through Bracket first. Because Bracket adds brackets only to
        /// names with special characters, "[Order Date]" equals "order date" but "[Name]" does not
        /// equal "Name".
        /// </summary>
        internal static bool EqualsIgnoringBrackets(string s1, string s2)
        {
            bool b1 = s1 != null && s1.Length > 0 && s1[0] == '[';
            bool b2 = s2 != null && s2.Length > 0 && s2[0] == '[';
            if (b1 != b2)
            {
                if (!b1) s1 = Bracket(s1);
                if (!b2) s2 = Bracket(s2);
            }
            return string.Compare(s1, s2, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }
    }
}
