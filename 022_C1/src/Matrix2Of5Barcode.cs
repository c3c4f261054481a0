/*
 * A 2 of 5 variant that swaps only the per-digit table; the check digit, start 'N', stop 'E',
 * widths, heights and drawing all come from Standard2Of5Barcode.
 */
using System;

internal class Matrix2Of5Barcode : Standard2Of5Barcode
{
    public Matrix2Of5Barcode(TextStyle style)
        : base(style)
    {
    }

    /// <summary>
    /// Each entry keeps five letters drawn from 'N' and 'n', so GetCharWidth and GetCharHeight
    /// apply unchanged. A non-digit throws.
    /// </summary>
    protected override string EncodeDigit(char ch)
    {
        switch (ch)
        {
            case '0':
                return "nnNNN";
            case '1':
                return "NNNnn";
            case '2':
                return "NNnNN";
            case '3':
                return "NNnnN";
            case '4':
                return "NnNNn";
            case '5':
                return "NnNnN";
            case '6':
                return "NnnNN";
            case '7':
                return "nNNNn";
            case '8':
                return "nNNnN";
            case '9':
                return "nNnNN";
            default:
                throw new ArgumentException();
        }
    }
}
