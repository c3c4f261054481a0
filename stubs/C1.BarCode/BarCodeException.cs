// Stand-in for the barcode engine's exception (C1.BarCode): raised when a symbol cannot be encoded.
using System;

namespace C1.BarCode
{
    /// <summary>
    /// The exception raised when a barcode symbol cannot be encoded.
    /// </summary>
    public class BarCodeException : Exception
    {
        public BarCodeException() : base("The barcode cannot be encoded.")
        {
        }
    }
}
