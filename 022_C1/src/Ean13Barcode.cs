/*
 * Builds EAN-13 symbols from twelve input digits plus a computed check digit, and serves as the
 * base for the EAN-8 and UPC encoders. GetText validates Text through ValidateData and computes
 * the check digit. It then frames the output of AppendEncodedData between nine-symbol quiet areas
 * and 'nsn' guards, turning each digit into a seven-letter pattern from one of three tables.
 * DrawText places the human-readable digits at module positions that mirror that layout.
 * Subclasses change ValidateData, ChecksumWeightStart, AppendEncodedData and DrawText.
 */
using System;
using System.Drawing;
using System.Text;

internal class Ean13Barcode : HeightRendererBase
{
    public Ean13Barcode(TextStyle style)
        : base(style)
    {
    }

    /// <summary>
    /// Weights alternate between the start value and 4 minus it, so the default gives 1,3,1,3. For
    /// "123456789012" the weighted sum is 92, giving 10-2=8. A sum ending in 0 gives 10, which is
    /// folded to 0.
    /// </summary>
    protected char ComputeCheckDigit(string text)
    {
        int sum = 0;
        int weight = ChecksumWeightStart();

        for (int i = 0; i < text.Length; i++)
        {
            sum += weight * (text[i] - '0');
            weight = 4 - weight;
        }

        sum = 10 - sum % 10;
        if (sum == 10)
        {
            sum = 0;
        }
        return (char)(sum + '0');
    }

    protected string EncodeDigit(char digit, ParityType parity)
    {
        // Expects '0' to '9'; the index selects one of the ten entries in each table.
        int index = digit - '0';

        switch (parity)
        {
            case ParityType.Odd:
                return OddPatterns[index];
            case ParityType.Even:
                return EvenPatterns[index];
            case ParityType.Right:
                return RightPatterns[index];
            default:
                throw new ArgumentException("Invalid parity for current encoding");
        }
    }

    /// <summary>
    /// Maps the letters used in the parity strings ('o', 'e', 'r') onto ParityType.
    /// </summary>
    protected string EncodeDigit(char digit, char parity)
    {
        switch (parity)
        {
            case 'o':
                return EncodeDigit(digit, ParityType.Odd);
            case 'e':
                return EncodeDigit(digit, ParityType.Even);
            case 'r':
                return EncodeDigit(digit, ParityType.Right);
            default:
                throw new ArgumentException("Invalid parity code.");
        }
    }

    protected virtual int ChecksumWeightStart()
    {
        return 1;
    }

    /// <summary>
    /// The first digit is not drawn as bars; it only picks the parity string that sets the odd or
    /// even table for digits 2 to 6. For a leading '1' the string "oeoee" puts text[3], text[5] and
    /// text[6] on the even table. Digit 1 always uses the odd table, and the second half uses the
    /// right table.
    /// </summary>
    protected virtual void AppendEncodedData(string text, char checkDigit, StringBuilder sb)
    {
        string parity = ParityPatterns[text[0] - '0'];

        sb.Append(EncodeDigit(text[1], ParityType.Odd));
        sb.Append(EncodeDigit(text[2], parity[0]));
        sb.Append(EncodeDigit(text[3], parity[1]));
        sb.Append(EncodeDigit(text[4], parity[2]));
        sb.Append(EncodeDigit(text[5], parity[3]));
        sb.Append(EncodeDigit(text[6], parity[4]));
        // Center guard between the two halves of six digits each.
        sb.Append("snsns");
        sb.Append(EncodeDigit(text[7], ParityType.Right));
        sb.Append(EncodeDigit(text[8], ParityType.Right));
        sb.Append(EncodeDigit(text[9], ParityType.Right));
        sb.Append(EncodeDigit(text[10], ParityType.Right));
        sb.Append(EncodeDigit(text[11], ParityType.Right));
        sb.Append(EncodeDigit(checkDigit, ParityType.Right));
    }

    protected virtual string ValidateData(string text)
    {
        if (!DigitValidator.Is_Check_Number_Bits_Correct(text, 0, 12))
        {
            return null;
        }
        return text;
    }

    protected override string GetText()
    {
        string text = ValidateData(Text);
        if (text == null)
        {
            SetError(BarcodeErrorCode.InvalidChar, 0);
            return null;
        }

        char checkDigit = ComputeCheckDigit(text);

        StringBuilder sb = new StringBuilder();
        // Nine quiet symbols plus three guard symbols; DrawText's offset of 9+3 relies on these
        // counts. The total length is 9+3+42+5+42+3+9=113.
        sb.Append("sssssssss");
        sb.Append("nsn");
        AppendEncodedData(text, checkDigit, sb);
        sb.Append("nsn");
        sb.Append("sssssssss");
        return sb.ToString();
    }

    protected void DrawSegment(Graphics g, Brush brush, string text, int position, int width, float offsetX, float offsetY, float height, float margin)
    {
        // Position and width are module counts, scaled by Style.CharWidth.
        offsetX += position * Style.CharWidth;
        float segmentWidth = width * Style.CharWidth;
        DrawTextBox(g, brush, text, offsetX, offsetY, segmentWidth, height, margin);
    }

    protected override void DrawText(Graphics g, Brush brush, float offsetX, float offsetY, SizeF clientSize, string text)
    {
        // Works from Text rather than the text argument, and recomputes the check digit the same
        // way GetText did.
        string data = ValidateData(Text);

        int pos = 0;
        // The leading digit is printed under the left quiet area (modules 0 to 8) with no margin.
        DrawSegment(g, brush, data.Substring(0, 1), pos, 9, offsetX, offsetY, clientSize.Height, 0);

        pos += 9;
        pos += 3;

        // Digits 2 to 7 span the 42 modules (6×7) after the guard. The right group starts after
        // the 5-module center guard, at module 59.
        DrawSegment(g, brush, data.Substring(1, 6), pos, 42, offsetX, offsetY, clientSize.Height, 8);

        pos += 42;
        pos += 5;

        DrawSegment(g, brush, data.Substring(7, 5) + ComputeCheckDigit(data).ToString(), pos, 42, offsetX, offsetY, clientSize.Height, 8);
    }

    /// <summary>
    /// Indexed by the leading digit; each letter picks the table for one of the digits 2 to 6.
    /// </summary>
    private static readonly string[] ParityPatterns = new string[] { "ooooo", "oeoee", "oeeoe", "oeeeo", "eooee", "eeooe", "eeeoo", "eoeoe", "eoeeo", "eeoeo" };
    /// <summary>
    /// Each table holds ten seven-letter patterns indexed by digit value, chosen per ParityType.
    /// </summary>
    private static readonly string[] OddPatterns = new string[] { "sssnnsn", "ssnnssn", "ssnssnn", "snnnnsn", "snsssnn", "snnsssn", "snsnnnn", "snnnsnn", "snnsnnn", "sssnsnn" };
    private static readonly string[] EvenPatterns = new string[] { "snssnnn", "snnssnn", "ssnnsnn", "snssssn", "ssnnnsn", "snnnssn", "ssssnsn", "ssnsssn", "sssnssn", "ssnsnnn" };
    private static readonly string[] RightPatterns = new string[] { "nnnssns", "nnssnns", "nnsnnss", "nssssns", "nsnnnss", "nssnnns", "nsnssss", "nsssnss", "nssnsss", "nnnsnss" };

    protected enum ParityType
    {
        Odd,
        Even,
        Right
    }
}
