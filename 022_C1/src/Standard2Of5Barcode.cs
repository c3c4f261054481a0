/*
 * Renders a 2 of 5 barcode as bars of two heights. GetText keeps only the digits of Text, appends
 * a check digit, and turns each digit into five letters between a start 'N' and a stop 'E'.
 * DrawChar draws tall symbols ('N', 'E') and short ones ('n') with their bottoms aligned. Widths
 * come from the Standard2Of5Settings style that CreateStyle supplies.
 */
using System;
using System.Windows.Resources;
using System.Drawing;

internal class Standard2Of5Barcode : TextRendererBase
{
    internal const float TallBarHeight = 37.5f;
    internal const float ShortBarHeight = 15f;

    #region Ctors

    public Standard2Of5Barcode(TextStyle style)
        : base(style)
    {
    }

    #endregion//ctor

    #region Implementation Methods

    /// <summary>
    /// Non-digits are dropped. The digits are summed without weights, and the check digit brings
    /// the sum up to a multiple of 10: "12-34" sums to 10 and gives "12340", while "123" gives
    /// "1234". With no digits the result is empty and no check digit is added.
    /// </summary>
    private string AppendCheckDigit(string text)
    {
        // generates checksum.
        int sum = 0;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        int i;
        int j;

        for (i = 0; i < text.Length; i++)
        {
            if (char.IsDigit(text[i]))
            {
                sum += text[i] - '0';
                sb.Append(text[i]);
            }
        }

        // The outer % 10 maps a sum already divisible by 10 to 0 instead of 10.
        j = (10 - (sum % 10)) % 10;

        if (sb.Length == 0)
        {
            return string.Empty;
        }

        sb.Append(j);
        return sb.ToString();

    }

    /// <summary>
    /// Gets the interpretation for a given character
    /// </summary>
    /// <param name="ch">character</param>
    /// <returns>interpreted string</returns>
    protected virtual string EncodeDigit(char ch)
    {
        switch (ch)
        {
            case '0':
                return "NNnnn";
            case '1':
                return "nnnNN";
            case '2':
                return "nnNnN";
            case '3':
                return "nnNNn";
            case '4':
                return "nNnnN";
            case '5':
                return "nNnNn";
            case '6':
                return "nNNnn";
            case '7':
                return "NnnnN";
            case '8':
                return "NnnNn";
            case '9':
                return "NnNnn";
            default: throw new ArgumentException();
        }
    }

    #endregion

    #region Overriden Methods


    /// <summary>
    /// The stop symbol takes one CharWidth and each digit symbol two; any other letter throws.
    /// </summary>
    protected override float GetCharWidth(char bit)
    {
        switch (bit)
        {
            case 'E':
                return Style.CharWidth;
            case 'N':
            case 'n':
                return Style.CharWidth * 2;
        }

        throw new ArgumentException();
    }

    protected override float GetCharHeight(char bit)
    {
        // height of symbol.
        switch (bit)
        {
            case 'E':
            case 'N':
                return TallBarHeight;
            case 'n':
                return ShortBarHeight;
        }

        throw new ArgumentException();
    }

    protected override void DrawChar(Graphics g, Brush brush, char symbol, ref float x, float y)
    {
        float barWidth = Style.CharWidth;
        float height = GetCharHeight(symbol);

        // Short bars start lower by TallBarHeight minus their height, so all bars share a bottom
        // edge.
        g.FillRectangle(brush, x, y + TallBarHeight - height, barWidth, height);
        // Advances two bar widths: one bar plus a gap of the same width.
        x = (x + barWidth * 2);
    }

    protected internal override BarcodeSettings CreateStyle()
    {
        return new Standard2Of5Settings();
    }

    protected override string GetText()
    {
        if (string.IsNullOrEmpty(Text))
        {
            return string.Empty;
        }

        string text = AppendCheckDigit(Text);

        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        System.Text.StringBuilder enc = new System.Text.StringBuilder();
        // For "12" the digits become "127", and the output is N, then three five-letter codes,
        // then E: 17 symbols.
        enc.Append('N');

        for (int i = 0; i < text.Length; i++)
        {
            enc.Append(EncodeDigit(text[i]));
        }

        enc.Append('E');
        return enc.ToString();
    }

    /// <summary>
    /// Gets the current configuration of the barcode instance.
    /// </summary>
    public new Standard2Of5Settings Style
    {
        // Hides the base property. The cast relies on the style being a Standard2Of5Settings,
        // which CreateStyle returns.
        get { return (Standard2Of5Settings)base.Style; }
    }

    #endregion
}
