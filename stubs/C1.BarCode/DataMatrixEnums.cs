// Stand-in for the barcode engine's DataMatrix enumerations (C1.BarCode): symbol sizes, encoding and ECC modes.
// Only the called members.
namespace C1.BarCode
{
    /// <summary>ECC 200 symbol sizes.</summary>
    public enum DataMatrixEcc200SymbolSize
    {
        SquareAuto,
    }

    /// <summary>ECC 000-140 symbol sizes.</summary>
    public enum DataMatrixEcc000_140SymbolSize
    {
        Auto,
    }

    /// <summary>ECC 200 encoding modes.</summary>
    public enum DataMatrixEcc200EncodingMode
    {
        Auto,
    }

    /// <summary>Error-correction modes.</summary>
    public enum DataMatrixEccMode
    {
        ECC200,
    }
}
