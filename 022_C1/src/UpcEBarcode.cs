/*
 * Encodes UPC-E by compressing an 11-digit UPC-A number (system digit 0 or 1, five manufacturer
 * digits, five product digits) into six digits. The parity pattern of those six digits carries the
 * system digit and the check digit of the full number, chosen from System0Parity or System1Parity.
 * GetText and DrawText both call StripCheckDigit and TrySplit, so they derive the same digits from
 * Text.
 */
using System;
using System.Windows.Resources;
using System.Drawing;
using System.Text;

internal class UpcEBarcode : UpcABarcode
{
    #region Ctors

    public UpcEBarcode(TextStyle style)
        : base(style)
    {
    }

    #endregion//ctor

    /// <summary>
    /// Tries the rules in order and returns null when the product number is too large for the rule
    /// that matches the manufacturer's trailing zeros. For example, "12000" with "00345" gives
    /// "123450", "12300" with "00045" gives "123453", and "12340" with "00007" gives "123474". With
    /// no trailing zero the product must be 5 to 9, so "12345" with "00006" gives "123456".
    /// </summary>
    private string CompressToUpcE(string manufacturer, string product, char checkDigit)
    {
        int productNumber = int.Parse(product);

        if (manufacturer.EndsWith("000") || manufacturer.EndsWith("100") || manufacturer.EndsWith("200"))
        {
            if (productNumber > 999)
            {
                return null;
            }
            return manufacturer.Substring(0, 2) + product.Substring(2, 3) + manufacturer[2].ToString();
        }

        if (manufacturer.EndsWith("00"))
        {
            if (productNumber > 99)
            {
                return null;
            }
            return manufacturer.Substring(0, 3) + product.Substring(3, 2) + "3";
        }

        if (manufacturer.EndsWith("0"))
        {
            if (productNumber > 9)
            {
                return null;
            }
            return manufacturer.Substring(0, 4) + product.Substring(4, 1) + "4";
        }

        if (productNumber < 5 || productNumber > 9)
        {
            return null;
        }
        return manufacturer + product.Substring(4, 1);
    }

    /// <summary>
    /// Expects 11 digits. The check digit is computed over "0" + text as in UPC-A. On return, text
    /// holds the six compressed digits, or null.
    /// </summary>
    private bool TrySplit(ref string text, out char systemDigit, out string manufacturer, out string product, out char checkDigit)
    {
        systemDigit = text[0];
        manufacturer = text.Substring(1, 5);
        product = text.Substring(6, 5);
        checkDigit = ComputeCheckDigit("0" + text);

        text = CompressToUpcE(manufacturer, product, checkDigit);
        return text != null;
    }

    #region Overriden Methods

    protected override string GetText()
    {
        string text = StripCheckDigit(Text);

        // Only number systems 0 and 1 have parity tables.
        if (!DigitValidator.Is_Numeric_Text(text, 0, 11) || text[0] != '0' && text[0] != '1')
        {
            SetError(BarcodeErrorCode.InvalidChar, 0);
            return null;
        }

        char systemDigit;
        string manufacturer;
        string product;
        char checkDigit;

        if (!TrySplit(ref text, out systemDigit, out manufacturer, out product, out checkDigit))
        {
            SetError(BarcodeErrorCode.InvalidChar, 0);
            return null;
        }

        StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("sssssssss");
        sb.Append("nsn");

        int check = checkDigit - '0';
        // For system 0 and check digit 7 the parity is "eoeoeo", so compressed digits 1, 3 and 5
        // use the even table.
        string parity = systemDigit == '0' ? System0Parity[check] : System1Parity[check];

        for (int i = 0; i < 6; ++i)
        {
            sb.Append(EncodeDigit(text[i], parity[i]));
        }

        // Stop guard: "snsns" plus "n" replaces the EAN center and end guards, giving a total
        // length of 9+3+42+6+9=69.
        sb.Append("snsns");
        sb.Append("n");
        sb.Append("sssssssss");

        return sb.ToString();
    }

    protected override void DrawText(Graphics g, Brush brush, float offsetX, float offsetY, SizeF clientSize, string text)
    {
        text = StripCheckDigit(Text);
        char systemDigit;
        string group1;
        string group2;
        char checkDigit;

        TrySplit(ref text, out systemDigit, out group1, out group2, out checkDigit);

        float height = Font.GetHeight(g) / 2F;

        int pos = 0;
        DrawSegment(g, brush, systemDigit.ToString(), pos, 9, offsetX, offsetY, clientSize.Height - height, 0);

        pos += 9;
        pos += 3;

        // The six compressed digits span 6×7 modules. The check digit follows the 6-module stop
        // guard, at module 60.
        DrawSegment(g, brush, text, pos, 6 * 7, offsetX, offsetY, clientSize.Height, 8);

        pos += 6 * 7;
        pos += 6;

        DrawSegment(g, brush, checkDigit.ToString(), pos, 9, offsetX, offsetY, clientSize.Height - height, 0);
    }
    #endregion

    /// <summary>
    /// Indexed by check digit, with one letter per compressed digit. Each System1Parity entry swaps
    /// 'o' and 'e' in the matching System0Parity entry.
    /// </summary>
    private static readonly string[] System0Parity = new string[] { "eeeooo", "eeoeoo", "eeooeo", "eeoooe", "eoeeoo", "eooeeo", "eoooee", "eoeoeo", "eoeooe", "eooeoe" };
    private static readonly string[] System1Parity = new string[] { "oooeee", "ooeoee", "ooeeoe", "ooeeeo", "oeooee", "oeeooe", "oeeeoo", "oeoeoe", "oeoeeo", "oeeoeo" };
}
