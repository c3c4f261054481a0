/*
 * Encodes UPC-A by turning the 11-digit body into a 13-digit EAN string with a leading 0 and
 * reusing Ean13Barcode's encoding. StripCheckDigit drops a supplied 12th digit when it matches the
 * computed one, so input of either 11 or 12 digits is accepted.
 */
using System.Windows.Resources;
using System.Drawing;

internal class UpcABarcode : Ean13Barcode
{
    #region Ctors

    public UpcABarcode(TextStyle style)
        : base(style)
    {
    }

    #endregion//ctor

    protected string StripCheckDigit(string text)
    {
        if (!DigitValidator.Is_Numeric_Text(text, 0, 12))
        {
            return text;
        }

        string body = text.Substring(0, 11);
        // The leading 0 shifts the weights to 3,1,3 over the body. For "036000291452" the sum is
        // 58 and the check digit is 2, so the body "03600029145" is returned.
        char checkDigit = ComputeCheckDigit("0" + body);

        // ok to return the truncated number. That is coded into
        // the barcode
        if (text[11] == checkDigit)
        {
            return body;
        }

        return text;
    }

    #region Overriden Methods

    protected override string ValidateData(string data)
    {
        string text = StripCheckDigit(data);

        if (DigitValidator.Is_Check_Number_Bits_Correct(text, 0, 11))
        {
            return "0" + text;
        }

        return null;
    }

    protected override void DrawText(Graphics g, Brush brush, float offsetX, float offsetY, SizeF clientSize, string text)
    {
        string data = ValidateData(Text);
        float height = Font.GetHeight(g) / 2F;

        int pos = 0;
        // data[0] is the added 0. data[1], the system digit, is printed in the left quiet area and
        // shortened by half a font height. The check digit goes in the right quiet area at module
        // 104.
        DrawSegment(g, brush, data.Substring(1, 1), pos, 9, offsetX, offsetY, clientSize.Height - height, 0);

        pos += 9;
        pos += 3;

        DrawSegment(g, brush, data.Substring(2, 5), pos, 42, offsetX, offsetY, clientSize.Height, 8);

        pos += 42;
        pos += 5;

        DrawSegment(g, brush, data.Substring(7, 5), pos, 42, offsetX, offsetY, clientSize.Height, 8);

        pos += 42;
        pos += 3;

        DrawSegment(g, brush, ComputeCheckDigit(data).ToString(), pos, 9, offsetX, offsetY, clientSize.Height - height, 0);
    }

    #endregion
}
