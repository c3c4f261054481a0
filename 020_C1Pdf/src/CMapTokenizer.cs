/*
 * Turns a CMap program into objects, one complete value per NextObject call, reading the stream a
 * byte at a time with a single byte of lookahead. Arrays and dictionaries are read by calling
 * NextObject recursively until it returns the closing "]" or ">>" string. Dictionary keys are cast
 * to string, and each value is the object read right after its key. Every byte is cast straight to
 * char, so tokens are treated as one byte per character.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Splits CMap program text into objects: numbers as int or double, names ("/Name") and operators
/// as strings, literal and hex strings as byte[], arrays as List&lt;object&gt; and dictionaries as
/// Dictionary&lt;string, object&gt;.
/// @cond hidden
/// </summary>
internal class CMapTokenizer
{
    private readonly Stream stream;
    /// <summary>
    /// -2 means nothing is buffered; it is kept apart from -1, which ReadByte returns at the end of
    /// the stream.
    /// </summary>
    private int peeked = -2;

    public CMapTokenizer(Stream stream)
    {
        this.stream = stream;
    }

    private int Peek()
    {
        if (this.peeked == -2)
        {
            this.peeked = this.stream.ReadByte();
        }
        return this.peeked;
    }

    private int Read()
    {
        int c = this.Peek();
        // Clearing the buffer makes the next Peek fetch a fresh byte.
        this.peeked = -2;
        return c;
    }

    private static bool IsWhite(int c)
    {
        return c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f' || c == 0;
    }

    private static bool IsDelimiter(int c)
    {
        // These characters end a bare token, so "/a/b" gives the two names "/a" and "/b".
        return c == '(' || c == ')' || c == '<' || c == '>' || c == '[' || c == ']' || c == '{' || c == '}' || c == '/' || c == '%';
    }

    /// <summary>
    /// The next object, or null at the end of the data. A closing "]" or "&gt;&gt;" comes back as
    /// that string, which ends the array or dictionary being read.
    /// </summary>
    public object NextObject()
    {
        int c;
        while (true)
        {
            // Whitespace and comments are skipped before the first character of an object.
            c = this.Read();
            if (c < 0)
            {
                return null;
            }
            if (c == '%')
            {
                // A comment runs to the end of its line.
                while ((c = this.Read()) >= 0 && c != '\r' && c != '\n')
                {
                }
                continue;
            }
            if (!IsWhite(c))
            {
                break;
            }
        }
        switch (c)
        {
            case '[':
                {
                    List<object> list = new List<object>();
                    object item;
                    // The array ends at "]" or at the end of the data; a nested "[" comes back as
                    // a nested list.
                    while ((item = this.NextObject()) != null && !"]".Equals(item))
                    {
                        list.Add(item);
                    }
                    return list;
                }
            case '(':
                return this.ReadLiteral();
            case '<':
                // "<<" opens a dictionary, while a single "<" starts a hex string.
                if (this.Peek() == '<')
                {
                    this.Read();
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    object key;
                    while ((key = this.NextObject()) != null && !">>".Equals(key))
                    {
                        // If the data ends right after a key, the key is stored with a null value.
                        dictionary[(string)key] = this.NextObject();
                    }
                    return dictionary;
                }
                return this.ReadHex();
            case '>':
                if (this.Peek() == '>')
                {
                    this.Read();
                    return ">>";
                }
                // A lone ">" outside a hex string comes back as its own string.
                return ">";
            case ']':
            case '{':
            case '}':
                return ((char)c).ToString();
        }
        // Anything else is a bare token: a name, a number or an operator.
        StringBuilder text = new StringBuilder();
        text.Append((char)c);
        while ((c = this.Peek()) >= 0 && !IsWhite(c) && !IsDelimiter(c))
        {
            text.Append((char)this.Read());
        }
        string token = text.ToString();
        // A token with a leading slash is a name and is returned as text, even if it looks like a
        // number.
        if (token[0] != '/')
        {
            int number;
            // Integers are tried first, so "12" gives int 12, "-3" gives int -3 and "1.5" gives
            // double 1.5; "def" fails both and stays a string.
            if (int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            double real;
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                return real;
            }
        }
        return token;
    }

    private byte[] ReadHex()
    {
        List<byte> bytes = new List<byte>();
        int high = -1;
        int c;
        while ((c = this.Read()) >= 0 && c != '>')
        {
            // Characters that are not hex digits, such as whitespace, are skipped.
            int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
            if (digit < 0)
            {
                continue;
            }
            if (high < 0)
            {
                high = digit;
            }
            else
            {
                // Two digits make one byte, high digit first: "<1F>" gives 0x1F.
                bytes.Add((byte)((high << 4) | digit));
                high = -1;
            }
        }
        // An odd last digit counts as followed by 0.
        if (high >= 0)
        {
            // For example, "<A>" gives 0xA0.
            bytes.Add((byte)(high << 4));
        }
        return bytes.ToArray();
    }

    private byte[] ReadLiteral()
    {
        List<byte> bytes = new List<byte>();
        // Unescaped parentheses nest, and balanced inner pairs are kept as bytes; only the ")"
        // that brings depth to zero ends the string.
        int depth = 1;
        int c;
        while ((c = this.Read()) >= 0)
        {
            if (c == '\\')
            {
                c = this.Read();
                switch (c)
                {
                    case 'n': c = '\n'; break;
                    case 'r': c = '\r'; break;
                    case 't': c = '\t'; break;
                    case 'b': c = '\b'; break;
                    case 'f': c = '\f'; break;
                    case '\r':
                    case '\n':
                        // A backslash before a line break joins the lines and adds nothing.
                        continue;
                    default:
                        // Up to three octal digits, so "\101" gives 65; the mask keeps larger
                        // values within one byte. Any other escaped character, such as "\(", is
                        // added as itself and does not change the depth.
                        if (c >= '0' && c <= '7')
                        {
                            int value = c - '0';
                            for (int i = 0; i < 2 && this.Peek() >= '0' && this.Peek() <= '7'; i++)
                            {
                                value = value * 8 + this.Read() - '0';
                            }
                            c = value & 255;
                        }
                        break;
                }
            }
            else if (c == '(')
            {
                depth++;
            }
            else if (c == ')' && --depth == 0)
            {
                // The closing parenthesis is not part of the string.
                break;
            }
            bytes.Add((byte)c);
        }
        return bytes.ToArray();
    }
}
/// @endcond
