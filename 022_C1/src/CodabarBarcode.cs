/*
 * Encodes text as a Codabar pattern string. GetText uppercases Text and wraps it in A…D start and
 * stop characters unless the first or last character is already one of A, B, C or D. It then maps
 * each character through EncodeChar, which looks up an eight-letter pattern of 'n' and 'w' and
 * passes it to the base class's AlternateStrokes. A character with no pattern stops encoding and
 * reports its position through SetError.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

internal class CodabarBarcode : WidthScaleRendererBase
{
    /// <summary>
    /// Characters accepted as start and stop guards; GetText tests membership with IndexOf.
    /// </summary>
    private const string GuardChars = "ABCD";

    public CodabarBarcode(TextStyle style)
        : base(style)
    {
    }

    /// <summary>
    /// Returns null for any character other than the digits, the six listed symbols and A to D, and
    /// GetText treats that as an error.
    /// </summary>
    private string EncodeChar(char ch)
    {
        string pattern;

        switch (ch)
        {
            case '0':
                pattern = "nnnnnwwn";
                break;
            case '1':
                pattern = "nnnnwwnn";
                break;
            case '2':
                pattern = "nnnwnnwn";
                break;
            case '3':
                pattern = "wwnnnnnn";
                break;
            case '4':
                pattern = "nnwnnwnn";
                break;
            case '5':
                pattern = "wnnnnwnn";
                break;
            case '6':
                pattern = "nwnnnnwn";
                break;
            case '7':
                pattern = "nwnnwnnn";
                break;
            case '8':
                pattern = "nwwnnnnn";
                break;
            case '9':
                pattern = "wnnwnnnn";
                break;
            case '-':
                pattern = "nnnwwnnn";
                break;
            case '$':
                pattern = "nnwwnnnn";
                break;
            case ':':
                pattern = "wnnnwnwn";
                break;
            case '/':
                pattern = "wnwnnnwn";
                break;
            case '.':
                pattern = "wnwnwnnn";
                break;
            case '+':
                pattern = "nnwnwnwn";
                break;
            case 'A':
                pattern = "nnwwnwnn";
                break;
            case 'B':
                pattern = "nwnwnnwn";
                break;
            case 'C':
                pattern = "nnnwnwwn";
                break;
            case 'D':
                pattern = "nnnwwwnn";
                break;
            default:
                return null;
        }

        return AlternateStrokes(pattern);
    }

    protected override string GetText()
    {
        if (string.IsNullOrEmpty(Text))
        {
            return string.Empty;
        }

        // Uppercasing lets lowercase a to d count as guards and find their patterns.
        string text = Text.ToUpper();

        // add guard bars (if they aren't already present)
        if (text.Length < 1 || GuardChars.IndexOf(text[0]) < 0)
        {
            text = "A" + text;
        }

        // This test runs after the leading guard may have been added, so a lone "B" becomes "BD"
        // and "123" becomes "A123D".
        if (text.Length < 2 || GuardChars.IndexOf(text[text.Length - 1]) < 0)
        {
            text += "D";
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        for (int i = 0; i < text.Length; i++)
        {
            string bits = EncodeChar(text[i]);
            if (bits == null)
            {
                // The index points into the guarded text, so when a leading A was added it is one
                // past the character's position in Text.
                SetError(BarcodeErrorCode.InvalidChar, i);
                return null;
            }
            sb.Append(bits);
        }
        return sb.ToString();
    }
}
