/*
 * Adapts the EAN-13 encoder to EAN-8: seven input digits plus a check digit weighted 3,1,3 from
 * the first digit. The four left digits all come from the odd table, followed by four right
 * digits, inside the quiet areas and guards of the base GetText. For "1234567" the weighted sum is
 * 60, so the check digit is 0.
 */
using System.Drawing;
using System.Text;

internal class Ean8Barcode : Ean13Barcode
{
    public Ean8Barcode(TextStyle style)
        : base(style)
    {
    }

    protected override string ValidateData(string text)
    {
        if (!DigitValidator.Is_Check_Number_Bits_Correct(text, 0, 7))
        {
            return null;
        }
        return text;
    }

    protected override int ChecksumWeightStart()
    {
        return 3;
    }

    protected override void AppendEncodedData(string text, char checkDigit, StringBuilder sb)
    {
        sb.Append(EncodeDigit(text[0], ParityType.Odd));
        sb.Append(EncodeDigit(text[1], ParityType.Odd));
        sb.Append(EncodeDigit(text[2], ParityType.Odd));
        sb.Append(EncodeDigit(text[3], ParityType.Odd));
        sb.Append("snsns");
        sb.Append(EncodeDigit(text[4], ParityType.Right));
        sb.Append(EncodeDigit(text[5], ParityType.Right));
        sb.Append(EncodeDigit(text[6], ParityType.Right));
        sb.Append(EncodeDigit(checkDigit, ParityType.Right));
    }

    protected override void DrawText(Graphics g, Brush brush, float offsetX, float offsetY, SizeF clientSize, string text)
    {
        string data = ValidateData(Text);

        // Starts after the 9-symbol quiet area and 3-symbol guard, since no digit is printed in
        // the quiet area. Each group spans 4×7=28 modules.
        int pos = 12;
        DrawSegment(g, brush, data.Substring(0, 4), pos, 28, offsetX, offsetY, clientSize.Height, 8);

        pos += 28;
        pos += 5;

        DrawSegment(g, brush, data.Substring(4, 3) + ComputeCheckDigit(data).ToString(), pos, 28, offsetX, offsetY, clientSize.Height, 8);
    }
}
